/*
 * Exercises the workflow methods of FlowMethod, FlowRoleMethod and FunRoleUserMethod against rows
 * written with the inherited Exec helper, and reads results back with Scalar, Sorted and Values.
 * The constructor runs before every test and seeds a unit tree (1 > 2 > 3 by UnitSysCode, plus the
 * separate unit 5), two users in unit 3, four flows of which flow 4 is disabled, and the graph of
 * flow 1. Each test then adds only the rows it needs on top of that seed. Saves, deletes,
 * next-node choice, permission checks, pending-audit counts, flow roles, posts and post members
 * are covered in turn.
 */
using System;
using System.Data;
using System.Linq;
using GarveVik.Base.Enumerate;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Data.SysManage;
using Xunit;

namespace GarveVik.Biz.SysManage.Tests
{
    public class FlowTests : DbTest
    {
        public FlowTests()
        {
            // Flow 1 runs start node 1 to audit node 2, which branches to node 3 or end node 4.
            // Arrow 2 (2→3) holds the grouped condition "(dept = Finance and amount > 100)", with
            // the brackets split across two rows. Arrow 3 (2→4) holds "amount <= 100". Node 2
            // alone carries a FunctionId and the role list "7|8". Flows 1 and 4 range over unit 1,
            // flow 2 over unit 2 and flow 3 over unit 5.
            Exec("INSERT INTO sys_unit (UnitID, UnitName, UnitSysCode, FatherUnitID, UnitLevel, Enable) VALUES "
                + "(1, 'Finance', '001', 0, 1, 1), (2, 'Education', '001001', 1, 2, 1), (3, 'School', '001001001', 2, 3, 1), (5, 'Other', '002', 0, 1, 1)",
                "INSERT INTO sys_user (UserID, UserName, UnitID) VALUES ('zhang', 'Zhang', 3), ('li', 'Li', 3)",
                "INSERT INTO sys_flow (FlowId, FlowName, FlowUnitRange, FlowSubSys, FlowHtml, IsUsed) VALUES "
                + "(1, 'Deploy', 1, 'ast', '<svg/>', 1), (2, 'Lease', 2, 'ast', '', 1), (3, 'Elsewhere', 5, 'ast', '', 1), (4, 'Retired', 1, 'ast', '', 0)",
                "INSERT INTO sys_flownode (NodeId, FlowId, NodeName, NodeType, FunctionId, FunctionRoleId) VALUES "
                + "(1, 1, 'Start', 'start', NULL, NULL), (2, 1, 'Audit', 'audit', 'Ast_71_DeployFlow', '7|8'), (3, 1, 'Large', 'audit', NULL, NULL), (4, 1, 'End', 'end', NULL, NULL)",
                "INSERT INTO sys_flowarrow (ArrowId, FlowId, BeginNode, EndNode) VALUES (1, 1, 1, 2), (2, 1, 2, 3), (3, 1, 2, 4)",
                "INSERT INTO sys_flowcondition (ConditionId, FlowId, ArrowId, ParaName, Connection, LeftBracket, Operator, ConditionValue, RightBracket) VALUES "
                + "(1, 1, 2, 'dept', '', '(', '=', 'Finance', ''), (2, 1, 2, 'amount', 'and', '', '>', '100', ')'), (3, 1, 3, 'amount', '', '', '<=', '100', '')");
        }

        [Fact]
        public void FlowReads()
        {
            // For unit 1 the expected flows are 1 and 2: flow 2's unit 2 sits under unit 1, while
            // flow 3 (unit 5) and the disabled flow 4 are absent. The ref total carries the full
            // count.
            int total = 0;
            Assert.Equal(new[] { "1", "2" }, Sorted(FlowMethod.GetFlowByUnitID("1", 0, 10, ref total).Tables[0], "FlowId"));
            Assert.Equal(2, total);
            // The unit name comes back joined in as an upper-case UNITNAME column.
            Assert.Equal("Education", FlowMethod.GetFlowByUnitID("2", 0, 10, ref total)._Sys_Flow[0]["UNITNAME"]);
            // An empty unit id is rejected with a plain Exception rather than an empty result.
            Assert.Throws<Exception>(() => FlowMethod.GetFlowByUnitID("", 0, 10, ref total));
            Assert.Equal("Deploy", FlowMethod.GetFlowForEdit("1")._Sys_Flow[0]["FlowName"]);
            Assert.Equal(3, FlowMethod.GetFlowarrowForEdit("1")._Sys_FlowArrow.Rows.Count);
            Assert.Equal(4, FlowMethod.GetFlownodeForEdit("1")._Sys_FlowNode.Rows.Count);
            Assert.Equal(3, FlowMethod.GetFlowconditionForEdit("1")._Sys_FlowCondition.Rows.Count);
            // GetFlowDSByFlowID bundles the flow, its 4 nodes, 3 arrows and 3 conditions as named
            // tables in one DataSet.
            DataSet all = FlowMethod.GetFlowDSByFlowID("1");
            Assert.Equal(new[] { 1, 4, 3, 3 }, new[] { "Sys_Flow", "Sys_FlowNode", "Sys_FlowArrow", "Sys_FlowCondition" }.Select(t => all.Tables[t].Rows.Count));
            Assert.Equal("Finance", all.Tables["Sys_Flow"].Rows[0]["UNITNAME"]);
            Assert.Equal("<svg/>", FlowMethod.GetFlowByFlowID("1")._Sys_Flow[0]["flowhtml"]);
            Assert.Throws<Exception>(() => FlowMethod.GetFlowForEdit(null));

            // These readers are instance methods, unlike the static edit readers above.
            FlowMethod flows = new FlowMethod();
            // Two parameters are registered, but the expectation below lists only "amount", even
            // though flow 1's conditions also name "dept".
            Exec("INSERT INTO sys_flowpara VALUES (1, 'amount', 'decimal'), (2, 'dept', 'string')");
            Assert.Equal(4, flows.GetFlowNodeByFlowID("1")._Sys_FlowNode.Rows.Count);
            Assert.Equal(new[] { "amount" }, Values(flows.GetFlowParaByFlowID("1").Tables[0], "ParaName"));
            Assert.Equal(3, flows.GetFlowArrowByFlowID("1")._Sys_FlowArrow.Rows.Count);
            Assert.Equal(3, flows.GetFlowConditionByFlowID("1")._Sys_FlowCondition.Rows.Count);
            Assert.Throws<Exception>(() => flows.GetFlowNodeByFlowID(""));
        }

        [Fact]
        public void SaveFlowGivesNewRowsRealIdsAndRelinksThem()
        {
            // Seeds sys_seq counters, keyed as table$idcolumn, for the four id columns that
            // SaveFlow assigns.
            Exec("INSERT INTO sys_seq VALUES ('sys_flow$flowid', 10), ('sys_flownode$nodeid', 10), ('sys_flowarrow$arrowid', 10), ('sys_flowcondition$conditionid', 10)");
            Sys_Flow flow = new Sys_Flow();
            // Negative ids mark unsaved rows, and every cross reference uses them. Nodes point at
            // flow -1, arrows join nodes -1/-2/-3, and the single condition hangs on arrow -2
            // (Audit→End). The assertions after the save check that every reference was remapped
            // to the real ids.
            flow._Sys_Flow.Rows.Add(-1, "New flow", 2, "ast", "", 1);
            Sys_FlowNode nodes = new Sys_FlowNode();
            nodes._Sys_FlowNode.Rows.Add(-1, -1, "Start", "start");
            nodes._Sys_FlowNode.Rows.Add(-2, -1, "Audit", "audit");
            nodes._Sys_FlowNode.Rows.Add(-3, -1, "End", "end");
            Sys_FlowArrow arrows = new Sys_FlowArrow();
            arrows._Sys_FlowArrow.Rows.Add(-1, -1, -1, -2);
            arrows._Sys_FlowArrow.Rows.Add(-2, -1, -2, -3);
            Sys_FlowCondition conditions = new Sys_FlowCondition();
            conditions._Sys_FlowCondition.Rows.Add(-1, -1, -2, "amount", "", "", ">", "0", "");
            Assert.True(FlowMethod.SaveFlow(flow, nodes, arrows, conditions));

            // SaveFlow writes the assigned id back into the caller's row, which is why it can be
            // read here.
            decimal flowId = flow._Sys_Flow[0].FlowId;
            Assert.True(flowId > 0);
            // Resolves a node id to its name within the new flow, so arrow endpoints can be
            // compared by name instead of by generated id.
            Func<string, string> name = id => Scalar("SELECT NodeName FROM sys_flownode WHERE FlowId = " + flowId + " AND NodeId = " + id);
            DataTable savedArrows = FlowMethod.GetFlowarrowForEdit(flowId.ToString()).Tables[0];
            Assert.Equal(new[] { "Audit>End", "Start>Audit" },
                savedArrows.Rows.Cast<DataRow>().Select(r => name(r["BeginNode"].ToString()) + ">" + name(r["EndNode"].ToString())).OrderBy(s => s));
            // The condition that was saved on arrow -2 must now point at the real Audit→End arrow.
            string conditionArrow = Scalar("SELECT ArrowId FROM sys_flowcondition WHERE FlowId = " + flowId);
            Assert.Equal("Audit>End", name(Scalar("SELECT BeginNode FROM sys_flowarrow WHERE ArrowId = " + conditionArrow)) + ">"
                + name(Scalar("SELECT EndNode FROM sys_flowarrow WHERE ArrowId = " + conditionArrow)));

            // The second overload takes rows and tables rather than datasets. AcceptChanges marks
            // the flow row Unchanged, and the assignment after it turns the row into Modified, so
            // the save treats it as an edit of the existing flow.
            Sys_Flow edit = new Sys_Flow();
            edit._Sys_Flow.Rows.Add(flowId, "Renamed", 2, "ast", "", 1);
            Sys_FlowNode oneNode = new Sys_FlowNode();
            oneNode._Sys_FlowNode.Rows.Add(-5, flowId, "Only", "audit");
            edit.AcceptChanges();
            edit._Sys_Flow[0]["FlowName"] = "Renamed";
            Assert.True(FlowMethod.SaveFlow(edit._Sys_Flow[0], oneNode._Sys_FlowNode, new Sys_FlowArrow()._Sys_FlowArrow, new Sys_FlowCondition()._Sys_FlowCondition));
            Assert.Equal("Renamed", Scalar("SELECT FlowName FROM sys_flow WHERE FlowId = " + flowId));
            // Only the new node remains afterwards, so saving an existing flow replaces its whole
            // node set.
            Assert.Equal(new[] { "Only" }, Sorted(FlowMethod.GetFlownodeForEdit(flowId.ToString()).Tables[0], "NodeName"));

            oneNode = new Sys_FlowNode();
            oneNode._Sys_FlowNode.Rows.Add(-6, flowId, "Other", "audit");
            // Null arrow and condition tables make the save throw. The checks that follow show no
            // transaction is left open and the node set is still the previous one, so the partial
            // replacement was rolled back.
            Assert.ThrowsAny<Exception>(() => FlowMethod.SaveFlow(edit._Sys_Flow[0], oneNode._Sys_FlowNode, null, null));
            AssertNoOpenTransaction();
            Assert.Equal(new[] { "Only" }, Sorted(FlowMethod.GetFlownodeForEdit(flowId.ToString()).Tables[0], "NodeName"));
        }

        [Fact]
        public void DeleteFlowRetiresAndDeleteForEditClears()
        {
            // DeleteFlow only clears IsUsed. DeleteForEdit empties the node, arrow and condition
            // tables but keeps the flow row itself.
            Assert.True(FlowMethod.DeleteFlow("1"));
            Assert.Equal("0", Scalar("SELECT IsUsed FROM sys_flow WHERE FlowId = 1"));
            Assert.True(FlowMethod.DeleteForEdit("1"));
            Assert.Equal("0", Scalar("SELECT (SELECT COUNT(*) FROM sys_flownode) + (SELECT COUNT(*) FROM sys_flowarrow) + (SELECT COUNT(*) FROM sys_flowcondition)"));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM sys_flow WHERE FlowId = 1"));
        }

        /// <summary>
        /// Builds one runtime parameter; paraType true marks a string value.
        /// </summary>
        private static FlowMethod.NodeParaInfo Para(string name, string value, bool isString)
        {
            return new FlowMethod.NodeParaInfo { paraName = name, paravalue = value, paraType = isString };
        }

        [Fact]
        public void NextNodeFollowsTheStoredConditions()
        {
            // Traces against node 2: dept Finance with amount 500 satisfies arrow 2 and leads to
            // node 3. Amount 50 satisfies arrow 3 and leads to node 4. Dept HR with amount 500
            // matches neither arrow and yields -1. Omitting dept, which a condition names, throws.
            FlowMethod.NodeInfo audit = new FlowMethod.NodeInfo { nodeid = 2, flowid = 1, bl = true };
            Assert.Equal(3, FlowMethod.GetFlowNextNodeid(new[] { Para("dept", "Finance", true), Para("amount", "500", false) }, audit));
            Assert.Equal(4, FlowMethod.GetFlowNextNodeid(new[] { Para("dept", "Finance", true), Para("amount", "50", false) }, audit));
            Assert.Equal(-1, FlowMethod.GetFlowNextNodeid(new[] { Para("dept", "HR", true), Para("amount", "500", false) }, audit));
            Assert.Throws<Exception>(() => FlowMethod.GetFlowNextNodeid(new[] { Para("amount", "500", false) }, audit));
            // A stored value containing a single quote must still compare equal to the same
            // runtime value.
            Exec("UPDATE sys_flowcondition SET ConditionValue = 'O''Neil' WHERE ConditionId = 1");
            Assert.Equal(3, FlowMethod.GetFlowNextNodeid(new[] { Para("dept", "O'Neil", true), Para("amount", "500", false) }, audit));
            // IsFlowNode is true for audit node 2 and false for end node 4 and for an unknown id.
            Assert.True(FlowMethod.IsFlowNode(2));
            Assert.False(FlowMethod.IsFlowNode(4));
            Assert.False(FlowMethod.IsFlowNode(99));
        }

        [Fact]
        public void NodeInfoAndPermissions()
        {
            // Unit 3 lies under unit 1, flow 1's range, so the function name resolves to node 2 of
            // flow 1 together with its role list. Unit 5 lies outside that range and gives bl
            // false.
            FlowMethod.NodeInfo found = FlowMethod.GetFlowNodeInfo(3, "Ast_71_DeployFlow");
            Assert.True(found.bl);
            Assert.Equal(2, found.nodeid);
            Assert.Equal(1, found.flowid);
            Assert.Equal("7|8", found.functionroleid);
            Assert.False(FlowMethod.GetFlowNodeInfo(5, "Ast_71_DeployFlow").bl);

            // Role 7 is in node 2's "7|8" list and belongs to zhang; role 9 belongs to li. A
            // default NodeInfo grants no one. HaveUnitRoleRight follows the single
            // sys_functiongrant row (zhang, unit 3).
            Exec("INSERT INTO sys_flowfunctionrole (RoleID, RoleName) VALUES ('7', 'Auditor'), ('9', 'Other')",
                "INSERT INTO sys_funroleuserrelation VALUES ('7', 'zhang'), ('9', 'li')",
                "INSERT INTO sys_functiongrant VALUES ('zhang', 3)");
            Assert.True(FlowMethod.HaveFunctionRoleRight("zhang", found));
            Assert.False(FlowMethod.HaveFunctionRoleRight("li", found));
            Assert.False(FlowMethod.HaveFunctionRoleRight("zhang", new FlowMethod.NodeInfo()));
            Assert.True(FlowMethod.HaveUnitRoleRight("zhang", "3"));
            Assert.False(FlowMethod.HaveUnitRoleRight("zhang", "5"));
            Assert.Throws<Exception>(() => FlowMethod.HaveUnitRoleRight("", "3"));
        }

        [Fact]
        public void PendingAuditCounts()
        {
            // Audits differ by unit (3 or 5), by date (past, today, far future) and by the third
            // detail value. Zhang holds function grants on unit 3 and is expected to see 2 in the
            // first slot. Li holds none and gets zeros.
            Exec("INSERT INTO sys_userfunctionunitrelation VALUES ('zhang', 3, '5'), ('zhang', 3, 'Ast_71_DeployFlow')",
                "INSERT INTO ast_cfgaudit VALUES (1, 3, '20200101'), (2, 3, '" + DateTime.Now.ToString("yyyyMMdd") + "'), (3, 3, '20200103'), "
                + "(4, 3, '29990101'), (5, 5, '20200101')",
                "INSERT INTO ast_cfgauditdetail VALUES (1, 2, 0), (2, 2, 0), (3, 2, 1), (4, 2, 0), (5, 2, 0)");
            Assert.Equal(new[] { 2, 0, 0 }, FlowMethod.GetWaitAuditNum("zhang", "3"));
            Assert.Equal(new[] { 0, 0, 0 }, FlowMethod.GetWaitAuditNum("li", "3"));
            Assert.Throws<Exception>(() => FlowMethod.GetWaitAuditNum("", "3"));

            // The posts carry the FunctionId values of the two flows, and zhang sits on post 1.
            // Configuration audits vary by next post, a -1 current post, an ended audit and an
            // audit in unit 5. Both counts and the isShow flags come back per flow kind, and only
            // the flags change between units "1" and "3".
            Exec("INSERT INTO sys_flowfunctionrole_new (PostID, FunctionId, Status, Enable) VALUES (1, '资产配置流程', 1, 1), (2, '资产出租出借流程', 1, 1)",
                "INSERT INTO sys_funroleuserrelation_new VALUES (1, 'zhang')",
                "INSERT INTO ast_cfgaudit_new (AuditID, ApplyUnitID, IsEndAudit, Enable) VALUES (1, 3, 0, 1), (2, 3, 0, 1), (3, 3, 1, 1), (4, 5, 0, 1)",
                "INSERT INTO ast_cfgauditdetail_new (AuditItemID, AuditID, NowPostID, NowAuditorID, NextPostID, NextAuditorID) VALUES "
                + "(1, 1, 3, 'li', 1, 'zhang'), (2, 2, -1, 'zhang', NULL, NULL), (3, 3, 3, 'li', 1, 'zhang'), (4, 4, 3, 'li', 1, 'zhang')",
                "INSERT INTO ast_leaseaudit_new (AuditID, ApplyUnitID, IsEndAudit, Enable) VALUES (1, 3, 0, 1)",
                "INSERT INTO ast_leaseauditdetail_new (AuditItemID, AuditID, NowPostID, NowAuditorID, NextPostID, NextAuditorID) VALUES (1, 1, 3, 'li', 1, 'zhang')");
            bool[] isShow;
            Assert.Equal(new[] { 2, 0, 0 }, FlowMethod.GetWaitAuditNumNew("1", "zhang", out isShow));
            Assert.Equal(new[] { false, false, false }, isShow);
            FlowMethod.GetWaitAuditNumNew("3", "zhang", out isShow);
            Assert.Equal(new[] { true, false, false }, isShow);
        }

        [Fact]
        public void FlowRoles()
        {
            Sys_FlowFunctionRole role = new Sys_FlowFunctionRole();
            // RoleID "-1" is a placeholder for a new role. The save replaces it with "1" and fills
            // Sequence, both read back from the same row.
            role._Sys_FlowFunctionRole.Rows.Add("-1", "Auditor", "SH", null, 1);
            Assert.True(FlowRoleMethod.SaveFlowRole(DialogManner.NewDialog, role));
            string id = role._Sys_FlowFunctionRole[0].RoleID;
            Assert.Equal("1", id);
            Assert.Equal(1, role._Sys_FlowFunctionRole[0].Sequence);
            Assert.Equal("Auditor", FlowRoleMethod.GetFlowRoleInfoByID(id)._Sys_FlowFunctionRole[0]["RoleName"]);
            Assert.Single(FlowRoleMethod.GetFlowRoleInfo()._Sys_FlowFunctionRole.Rows);

            // Deleting a flow role throws while a user is linked to it. Once the link is gone it
            // returns the string "True" rather than a bool.
            Exec("INSERT INTO sys_funroleuserrelation VALUES ('1', 'zhang')");
            Assert.Throws<Exception>(() => FlowRoleMethod.DeleteFlowRole(1));
            Exec("DELETE FROM sys_funroleuserrelation");
            Assert.Equal("True", FlowRoleMethod.DeleteFlowRole(1));
            Assert.Empty(FlowRoleMethod.GetFlowRoleInfo()._Sys_FlowFunctionRole.Rows);
        }

        /// <summary>
        /// Builds a one-row post for the configuration flow, with the given id, priority and unit
        /// followed by two flags set to 1.
        /// </summary>
        private static Sys_FlowFunctionRole_New Post(decimal postId, decimal priority, decimal unit)
        {
            Sys_FlowFunctionRole_New post = new Sys_FlowFunctionRole_New();
            post._Sys_FlowFunctionRole_New.Rows.Add(postId, "Post " + priority, "资产配置流程", priority, unit, 1, 1);
            return post;
        }

        [Fact]
        public void Posts()
        {
            Sys_FlowFunctionRole_New first = Post(0, 1, 3);
            Assert.True(FunRoleUserMethod.SaveFunRole(DialogManner.NewDialog, first, 0));
            // The new post receives PostID 1, and its FinUnitID reads 1 although unit 3 was passed
            // in.
            Assert.Equal(1, first._Sys_FlowFunctionRole_New[0].PostID);
            Assert.Equal(1, first._Sys_FlowFunctionRole_New[0].FinUnitID);
            Assert.True(FunRoleUserMethod.SaveFunRole(DialogManner.NewDialog, Post(0, 2, 3), 0));
            // A second post with an already used priority in the same flow is rejected with this
            // message. The check after it shows no transaction is left open.
            Assert.Contains("优先级已经存在", Assert.Throws<Exception>(() => FunRoleUserMethod.SaveFunRole(DialogManner.NewDialog, Post(0, 2, 3), 0)).Message);
            AssertNoOpenTransaction();

            Sys_FlowFunctionRole_New edit = FunRoleUserMethod.GetFunRoleByPostID("1");
            edit._Sys_FlowFunctionRole_New[0]["PostName"] = "Head post";
            // After saving the renamed post 1, post 2 is expected at priority 3.
            Assert.True(FunRoleUserMethod.SaveFunRole(DialogManner.EditDialog, edit, 1));
            Assert.Equal("3", Scalar("SELECT PriorityLevel FROM sys_flowfunctionrole_new WHERE PostID = 2"));
            Assert.Equal("Head post", Scalar("SELECT PostName FROM sys_flowfunctionrole_new WHERE PostID = 1"));

            DataTable posts = FunRoleUserMethod.GetFunRole("select * from Sys_FlowFunctionRole_New", 2).Tables[0];
            Assert.Equal(new[] { "1", "2" }, posts.Rows.Cast<DataRow>().Select(r => r["PostID"].ToString()));
            // A null query returns null rather than throwing.
            Assert.Null(FunRoleUserMethod.GetFunRole(null, 2));

            // Post 9 belongs to a different flow, and its priority 5 must stay as it is when post
            // 1 moves to priority 4.
            Exec("INSERT INTO sys_flowfunctionrole_new (PostID, FunctionId, PriorityLevel, Enable) VALUES (9, '资产处置流程', 5, 1)");
            edit = FunRoleUserMethod.GetFunRoleByPostID("1");
            edit._Sys_FlowFunctionRole_New[0].PriorityLevel = 4;
            Assert.True(FunRoleUserMethod.SaveFunRole(DialogManner.EditDialog, edit, 1));
            Assert.Equal("1:4,2:3,9:5", Scalar("SELECT GROUP_CONCAT(CONCAT(PostID, ':', PriorityLevel) ORDER BY PostID) FROM sys_flowfunctionrole_new"));

            // A lease audit detail naming post 2 as its next post blocks deleting post 2. Post 1
            // has no such reference and is deleted, after which reading it throws.
            Exec("INSERT INTO ast_leaseauditdetail_new (AuditItemID, NextPostID) VALUES (1, 2)");
            Assert.Throws<Exception>(() => FunRoleUserMethod.DeleteFunRole("2"));
            Assert.True(FunRoleUserMethod.DeleteFunRole("1"));
            Assert.Throws<Exception>(() => FunRoleUserMethod.GetFunRoleByPostID("1"));
        }

        [Fact]
        public void PostUsers()
        {
            Sys_FunroleUserRelation_New link = new Sys_FunroleUserRelation_New();
            link._Sys_FunroleUserRelation_New.Rows.Add(1, "zhang");
            // Adding the same user to the same post twice is rejected with the message checked
            // below.
            Assert.True(FunRoleUserMethod.SaveFunRoleUserRalation(DialogManner.NewDialog, link));
            Sys_FunroleUserRelation_New again = new Sys_FunroleUserRelation_New();
            again._Sys_FunroleUserRelation_New.Rows.Add(1, "zhang");
            Assert.Contains("已经在此岗位", Assert.Throws<Exception>(() => FunRoleUserMethod.SaveFunRoleUserRalation(DialogManner.NewDialog, again)).Message);
            Assert.Equal("zhang", FunRoleUserMethod.GetFunRoleUserRalation("select * from Sys_FunroleUserRelation_New where PostID = 1")._Sys_FunroleUserRelation_New[0].UserID);

            // A pending configuration detail that names zhang as next auditor blocks removing
            // zhang from the post. The removal goes through once that row is cleared.
            Exec("INSERT INTO ast_cfgauditdetail_new (AuditItemID, NextAuditorID) VALUES (1, 'zhang')");
            Assert.Throws<Exception>(() => FunRoleUserMethod.DeleteFunRoleUserRalation("1", "zhang"));
            Exec("DELETE FROM ast_cfgauditdetail_new");
            Assert.True(FunRoleUserMethod.DeleteFunRoleUserRalation("1", "zhang"));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM sys_funroleuserrelation_new"));
        }
    }
}
