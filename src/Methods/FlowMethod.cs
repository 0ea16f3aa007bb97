/*
 * Reads, saves and evaluates workflow definitions kept in Sys_Flow and its child tables (nodes,
 * arrows, conditions, parameters), and answers routing, permission and pending-approval questions
 * about them. The database methods each get the shared operator from
 * DataBaseVar.GetGlobalDbOperator and build SQL text, passing most caller strings through SqlText
 * or SqlNumber before embedding them. Saving gives real keys to new rows marked by negative ids
 * and re-points the child rows that refer to them, then replaces a flow's child rows inside one
 * transaction. For runtime routing, GetFlowNodeInfo yields the NodeInfo that GetFlowNextNodeid and
 * HaveFunctionRoleRight consume, and the pending-count methods resolve nodes or posts per
 * workflow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GarveVik.Base.DbLink;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Holds no fields; transactions opened by SaveFlow, DeleteFlow and DeleteForEdit are begun and
    /// ended on the shared operator each call fetches.
    /// </summary>
    public class FlowMethod
    {
        #region 获取方法

        #region GetFlowByUnitID
        /// <summary>
        /// 通过单位主键得到流程信息
        /// </summary>
        /// <param name="unitid">单位主键</param>
        /// <param name="startRec">起始行</param>
        /// <param name="recNum">表示行数</param>
        /// <param name="totalcount">满足条件的总行数</param>
        /// <returns></returns>
        public static Sys_Flow GetFlowByUnitID(string unitid,int startRec,int recNum,ref int totalcount)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            // An empty unit id is rejected here; an id that is not a plain number passes this
            // check, but SqlNumber turns it into NULL, so the UNITID = NULL lookup matches no row.
            if (string.IsNullOrEmpty(unitid))
            {
                throw new Exception("单位ID不能为空!");
            }

            string fullParaKey = string.Empty;
            string unitsyscode = string.Empty;

            if(!string.IsNullOrEmpty(unitid))
            {
                fullParaKey = string.Format(@"SELECT a.UNITSYSCODE
                      FROM SYS_UNIT a
                      WHERE a.UNITID = {0}", SqlNumber(unitid));

                // The unit's UNITSYSCODE becomes the prefix for the next query; if the lookup
                // yields an empty code, the pattern becomes '%' and every unit matches.
                unitsyscode = dbo.QueryScalar(fullParaKey).Trim();
            }

            // Active flows (ISUSED=1) whose range unit's code starts with the given unit's code:
            // code 001 matches units coded 001 and 00105 but not 002. The inner join also drops
            // flows whose FLOWUNITRANGE names no unit.
            fullParaKey = string.Format(@"SELECT a.*,b.UNITNAME
                  FROM Sys_Flow a 
                          JOIN SYS_UNIT b ON a.FLOWUNITRANGE = b.UNITID
                  WHERE a.ISUSED=1 and b.UNITSYSCODE LIKE '{0}%'", SqlText(unitsyscode));

            //根据SQL语句，搜索流程信息
            Sys_Flow ds = dbo.Read<Sys_Flow>("Sys_Flow", fullParaKey, startRec, recNum);

            //获取该页满足条件的总行数
            fullParaKey = string.Format(@"SELECT COUNT(a.FlowId)
                  FROM ({0}) a", fullParaKey);

            // The same filter is wrapped as a subquery and counted, so totalcount is the number of
            // matches over all pages, while ds holds only the recNum rows read from startRec.
            totalcount = dbo.QueryScalar<int>(fullParaKey);

            return ds;
        }
        #endregion

        #region GetFlowForEdit
        /// <summary>
        /// 流程定义数据获得
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static Sys_Flow GetFlowForEdit(string flowid)
        {
            // Unlike GetFlowDSByFlowID, this returns every Sys_Flow column without the unit join,
            // so a flow is found even if its range unit row is missing.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }
            //SQL语句
            string ssql = "select * from sys_flow where flowid=" + SqlNumber(flowid);

            //定义DataSet用来装载数据
            Sys_Flow ds = new Sys_Flow();

            //根据SQL语句，在表名可确定的情况下，搜索数据至DataSet中
            ds = dbo.Read<Sys_Flow>(ds._Sys_Flow.TableName, ssql);

            //返回装载了数据的DataSet
            return ds;
        }
        #endregion

        #region GetFlowarrowForEdit
        /// <summary>
        /// 箭头定义数据获得
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static Sys_FlowArrow GetFlowarrowForEdit(string flowid)
        {
            // Loads every arrow of the flow into a typed Sys_FlowArrow set; the empty instance
            // created below only supplies the table name and is replaced by the set Read returns.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }
            //SQL语句
            string ssql = "select * from sys_flowarrow where flowid=" + SqlNumber(flowid);

            //定义DataSet用来装载数据
            Sys_FlowArrow ds = new Sys_FlowArrow();

            //根据SQL语句，在表名可确定的情况下，搜索数据至DataSet中
            ds = dbo.Read<Sys_FlowArrow>(ds._Sys_FlowArrow.TableName, ssql);

            //返回装载了数据的DataSet
            return ds;
        }
        #endregion

        #region GetFlownodeForEdit
        /// <summary>
        /// 节点定义数据获得
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static Sys_FlowNode GetFlownodeForEdit(string flowid)
        {
            // Same pattern for nodes: all columns of every Sys_FlowNode row of the flow. A
            // non-numeric flowid becomes NULL through SqlNumber and yields an empty table rather
            // than an error.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            //SQL语句
            string ssql = "select * from sys_flownode where flowid=" + SqlNumber(flowid);

            //定义DataSet用来装载数据
            Sys_FlowNode ds = new Sys_FlowNode();

            //根据SQL语句，在表名可确定的情况下，搜索数据至DataSet中
            ds = dbo.Read<Sys_FlowNode>(ds._Sys_FlowNode.TableName, ssql);

            //返回装载了数据的DataSet
            return ds;
        }
        #endregion

        #region GetFlowconditionForEdit
        /// <summary>
        /// 逻辑定义数据获得
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static Sys_FlowCondition GetFlowconditionForEdit(string flowid)
        {
            // Conditions are filtered by FLOWID, not by arrow, so the result holds the conditions
            // of every arrow in the flow; they are tied to arrows only through their ARROWID
            // column.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }
            //SQL语句
            string ssql = "select * from sys_flowcondition where flowid=" + SqlNumber(flowid);

            //定义DataSet用来装载数据
            Sys_FlowCondition ds = new Sys_FlowCondition();

            //根据SQL语句，在表名可确定的情况下，搜索数据至DataSet中
            ds = dbo.Read<Sys_FlowCondition>(ds._Sys_FlowCondition.TableName, ssql);

            //返回装载了数据的DataSet
            return ds;
        }
        #endregion
       
        #region GetFlowDS
        /// <summary>
        /// 获取DB的数据集(流程定义 流程节点定义 连线定义 运行稽核定义)
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static DataSet GetFlowDSByFlowID(string flowid)
        {

            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }
            DataSet ds = null;//声明DataSet对象准备接受返回的数据

            // Parsed once and reused in all four queries so each table is filtered by the same
            // flow id text.
            string flowNumber = SqlNumber(flowid);

            //准备查询的SQL语句
            string[] strSql = new string[5];
            // Table names and queries are parallel arrays; entries 0 to 3 are filled and the fifth
            // slot of each stays null.
            string[] strTable = {"Sys_Flow", "Sys_FlowNode", "Sys_FlowArrow",
                            "Sys_FlowCondition", null};

            // The inner join with SYS_UNIT adds UNITNAME; a flow whose FLOWUNITRANGE matches no
            // unit yields no Sys_Flow row, while its nodes, arrows and conditions are still
            // returned.
            strSql[0] = "select s.FlowId,s.FLOWNAME,s.FLOWUNITRANGE,s.FLOWSUBSYS,s.FLOWHTML,s.ISUSED,u.UNITNAME from Sys_Flow s JOIN SYS_UNIT u ON s.FLOWUNITRANGE=u.UNITID where s.flowid =" + flowNumber;
            // Explicit column lists: only the fields named here reach the DataSet, unlike the a.*
            // reads elsewhere in this class.
            strSql[1] = "select FLOWID,NODEID,NODENAME,NODETYPE,NODEDESCRIPTION,NODELEFTPOINT,NODETOPPOINT,FUNCTIONID,FUNCTIONROLEID from Sys_FlowNode where flowid =" + flowNumber;
            strSql[2] = "select FLOWID,ARROWID,BEGINNODE,ENDNODE,BEGINPOS,ENDPOS,LEFTPOS,TOPPOS,XPOS,YPOS from Sys_FlowArrow where flowid =" + flowNumber;
            strSql[3] = "select FLOWID,CONDITIONID,PARANAME,ARROWID,CONNECTION,LEFTBRACKET,OPERATOR,CONDITIONVALUE,RIGHTBRACKET from Sys_FlowCondition where flowid =" + flowNumber;


            //指定DataSet的表名
            ds = dbo.Read<DataSet>(strTable, strSql);

            return ds; //返回DataSet的数据集
        }
        #endregion

        #region GetFlowByFlowID
        /// <summary>
        /// 通过FLOWID获取流程的图形数据
        /// </summary>
        /// <param name="flowid">流程ID</param>
        /// <returns></returns>
        public static Sys_Flow GetFlowByFlowID(string flowid)
        {
            // Only FLOWHTML is selected, so the returned Sys_Flow row leaves every other column
            // unset; GetFlowForEdit reads the full row.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            Sys_Flow sysFlow = new Sys_Flow();

            string fullPara = string.Format(@"SELECT flowhtml from sys_flow
                  WHERE FLOWID = {0}", SqlNumber(flowid));

            sysFlow = dbo.Read<Sys_Flow>(sysFlow._Sys_Flow.TableName, fullPara);

            return sysFlow;
        }
        #endregion

        #region GetFlowNodeByFlowID
        /// <summary>
        /// 获取流程节点
        /// </summary>
        /// <param name="flowid">流程请求</param>
        /// <returns></returns>
        public Sys_FlowNode GetFlowNodeByFlowID(string flowid)
        {
            // This and the next three lookups are instance methods, unlike the rest of the class,
            // so callers need a FlowMethod object; each returns all columns of the flow's rows in
            // its table.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            Sys_FlowNode sysFlownode = new Sys_FlowNode();

            string fullPara = string.Format(@"SELECT a.*
                  FROM Sys_FlowNode a 
                  WHERE a.FlowId = {0}", SqlNumber(flowid));

            sysFlownode = dbo.Read<Sys_FlowNode>(sysFlownode._Sys_FlowNode.TableName, fullPara);

            return sysFlownode;
        }
        #endregion

        #region GetFlowParaByFlowID
        /// <summary>
        /// 获取流程参数
        /// </summary>
        /// <param name="flowid">流程请求</param>
        /// <returns></returns>
        public Sys_FlowPara GetFlowParaByFlowID(string flowid)
        {
            // Sys_FlowPara is only read in this class; SaveFlow and DeleteForEdit delete and write
            // nodes, arrows and conditions but never parameter rows.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            Sys_FlowPara sysFlowpara = new Sys_FlowPara();

            string fullPara = string.Format(@"SELECT a.*
                  FROM Sys_FlowPara a 
                  WHERE a.FlowId = {0}", SqlNumber(flowid));

            sysFlowpara = dbo.Read<Sys_FlowPara>(sysFlowpara._Sys_FlowPara.TableName, fullPara);

            return sysFlowpara;
        }

        #endregion

        #region GetFlowArrowByFlowID
        /// <summary>
        /// 获取流程箭头
        /// </summary>
        /// <param name="flowid">流程请求</param>
        /// <returns></returns>
        public Sys_FlowArrow GetFlowArrowByFlowID(string flowid)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            Sys_FlowArrow sysFlowarrow = new Sys_FlowArrow();

            string fullPara = string.Format(@"SELECT a.*
                  FROM Sys_FlowArrow a 
                  WHERE a.FlowId = {0}", SqlNumber(flowid));

            sysFlowarrow = dbo.Read<Sys_FlowArrow>(sysFlowarrow._Sys_FlowArrow.TableName, fullPara);

            return sysFlowarrow;
        }
        #endregion

        #region GetFlowConditionByFlowID
        /// <summary>
        /// 获取流转条件
        /// </summary>
        /// <param name="flowid">流程请求</param>
        /// <returns></returns>
        public Sys_FlowCondition GetFlowConditionByFlowID(string flowid)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            Sys_FlowCondition sysFlowcondition = new Sys_FlowCondition();

            string fullPara = string.Format(@"SELECT a.*
                  FROM Sys_FlowCondition a 
                  WHERE a.FlowId = {0}", SqlNumber(flowid));

            sysFlowcondition = dbo.Read<Sys_FlowCondition>(sysFlowcondition._Sys_FlowCondition.TableName, fullPara);

            return sysFlowcondition;
        }
        #endregion

        #endregion

        #region 工作流保存功能

        #region 保存流程主信息

        #region SaveFlow
        /// <summary>
        /// 保存流程相关信息(单表保存-调用前自己开启事务,自己提交事务)
        /// </summary>
        /// <param name="drflow">流程定义数据行</param>
        /// <param name="dtflownode">节点定义数据表</param>
        /// <param name="dtflowarrow">箭头定义数据表</param>
        /// <param name="dtflowcondition">逻辑定义数据表</param>
        /// <returns></returns>
        public static bool SaveFlow(Sys_Flow.Sys_FlowRow drflow, Sys_FlowNode.Sys_FlowNodeDataTable dtflownode, Sys_FlowArrow.Sys_FlowArrowDataTable dtflowarrow, Sys_FlowCondition.Sys_FlowConditionDataTable dtflowcondition)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (drflow == null)
            {
                throw new Exception("不能保存空的数据行!");
            }

            // The DataSet owning the flow row is what dbo.Update writes back later, so drflow must
            // be a row of a table inside a Sys_Flow set.
            Sys_Flow dsflow = (Sys_Flow)drflow.Table.DataSet;

            //开启事务
            dbo.BeginTransaction();

            //保存标识
            bool issaved = true;

            // Renumbering runs inside the try, so a failing IdCodeManager.GetId also reaches the
            // rollback. Each new parent's children are collected by its old negative id before the
            // parent gets its real key.
            try
            {
                #region 生成新的流程主键
                // A negative FlowId marks an unsaved flow; an existing flow keeps its key, and new
                // child rows below are stamped with this final FlowId.
                if (drflow.FlowId < 0)
                {
                    drflow.FlowId = IdCodeManager.GetId("Sys_Flow", "FLOWID");
                }
                #endregion

                if (dtflowarrow != null)
                {
                    foreach (Sys_FlowArrow.Sys_FlowArrowRow drflowarrow in dtflowarrow)
                    {
                        DataRow[] drflowconditions = null;

                        #region 生成箭头主键
                        if (drflowarrow.ArrowId < 0)
                        {
                            // Conditions are selected by the old negative ARROWID before it is
                            // overwritten; after the assignment the select would find nothing.
                            // Example: arrow -3 with two conditions holding ARROWID -3 gets key
                            // 40, and both conditions are set to 40.
                            drflowconditions = dtflowcondition.Select("ARROWID=" + drflowarrow.ArrowId);
                            drflowarrow.ArrowId = IdCodeManager.GetId("Sys_FlowArrow", "ARROWID");
                            foreach (DataRow drflowcondition in drflowconditions)
                            {
                                drflowcondition.BeginEdit();
                                drflowcondition["ARROWID"] = Convert.ToInt32(drflowarrow.ArrowId);
                                drflowcondition.EndEdit();
                            }
                            // FlowId is set only on new arrows; arrows already carrying a key keep
                            // the FlowId they were loaded with.
                            drflowarrow.FlowId = drflow.FlowId;
                        }
                        #endregion
                    }
                }

                if (dtflowcondition != null)
                {
                    foreach (Sys_FlowCondition.Sys_FlowConditionRow drflowcondition in dtflowcondition)
                    {
                        #region 生成逻辑主键
                        // Condition keys are assigned after the arrow loop, so ARROWID values are
                        // already final here; only new conditions receive the flow's id.
                        if (drflowcondition.ConditionId < 0)
                        {
                            drflowcondition.ConditionId = IdCodeManager.GetId("Sys_FlowCondition", "CONDITIONID");
                            drflowcondition.FlowId = drflow.FlowId;
                        }
                        #endregion
                    }
                }

                if (dtflownode != null)
                {
                    foreach (Sys_FlowNode.Sys_FlowNodeRow drflownode in dtflownode)
                    {
                        #region 生成节点定义主键
                        if (drflownode.NodeId < 0)
                        {
                            DataRow[] drbeginarrows = null;
                            DataRow[] drendarrows = null;

                            if (dtflowarrow != null)
                            {
                                // Both endpoint lists are taken while NodeId still holds its
                                // negative value; an arrow from node -1 to node -2 has each end
                                // rewritten when that node receives its real key.
                                drbeginarrows = dtflowarrow.Select("BEGINNODE = " + drflownode.NodeId);
                                drendarrows = dtflowarrow.Select("ENDNODE = " + drflownode.NodeId);
                            }

                            drflownode.NodeId = IdCodeManager.GetId("Sys_FlowNode", "NODEID");
                            drflownode.FlowId = drflow.FlowId;

                            if (drbeginarrows != null)
                            {
                                foreach (DataRow drbegin in drbeginarrows)
                                {
                                    drbegin.BeginEdit();
                                    drbegin["BEGINNODE"] = drflownode.NodeId.ToString();
                                    drbegin.EndEdit();
                                }
                            }
                            if (drendarrows != null)
                            {
                                foreach (DataRow drend in drendarrows)
                                {
                                    drend.BeginEdit();
                                    drend["ENDNODE"] = drflownode.NodeId.ToString();
                                    drend.EndEdit();
                                }
                            }
                        }
                        #endregion

                    }
                }

                // Existing node, arrow and condition rows of the flow are deleted first, inside
                // the same transaction as the writes that follow.
                string[] strsqls = { "delete from sys_flownode where flowid=" + drflow.FlowId,
                                       "delete from sys_flowarrow where flowid=" + drflow.FlowId,
                                       "delete from sys_flowcondition where flowid=" + drflow.FlowId
                                     };

                // The && chain stops at the first step that returns false, so later sets are not
                // written and issaved is false. The flow row is written before its nodes, arrows
                // and conditions.
                issaved = dbo.ExcuteCommands(strsqls) && dbo.Update<Sys_Flow>(dsflow)
                        && dbo.Update<DataSet>(dtflownode.DataSet)
                        && dbo.Update<DataSet>(dtflowarrow.DataSet)
                        && dbo.Update<DataSet>(dtflowcondition.DataSet);
            }
            catch
            {
                // Whatever fails after the transaction began rolls it back, the deletes included.
                dbo.EndTransaction(false);
                throw;
            }

            // Commits only when every step returned true; otherwise the transaction, deletes
            // included, is rolled back.
            dbo.EndTransaction(issaved);

            // The caller gets the same flag, so false means the transaction was rolled back.
            return issaved;
        }
        #endregion

        #region SaveFlow
        /// <summary>
        /// 保存流程相关信息(调用前自己开启事务,自己提交事务)
        /// </summary>
        /// <param name="dsflow">流程定义数据集</param>
        /// <param name="dsflownode">节点定义数据集</param>
        /// <param name="dsflowarrow">箭头定义数据集</param>
        /// <param name="dsflowcondition">逻辑定义数据集</param>
        /// <returns></returns>
        public static bool SaveFlow(Sys_Flow dsflow, Sys_FlowNode dsflownode, Sys_FlowArrow dsflowarrow, Sys_FlowCondition dsflowcondition)
        {
            //检测是否有要保存的数据
            if (dsflow._Sys_Flow.Rows.Count > 0)
            {
                // The first flow row drives the save: its FlowId is the one new children receive
                // and whose child rows are deleted and rewritten.
                return SaveFlow((Sys_Flow.Sys_FlowRow)dsflow._Sys_Flow.Rows[0], dsflownode._Sys_FlowNode, dsflowarrow._Sys_FlowArrow, dsflowcondition._Sys_FlowCondition);
            }
            else
            {
                // An empty flow table returns false without opening a transaction or touching the
                // database.
                return false;
            }
        }
        #endregion
        #endregion

        #region DeleteFlow
        /// <summary>
        /// 设置作废流程
        /// </summary>
        /// <param name="flowid">流程主键</param>
        /// <returns>成功返回ture失败返回false</returns>
        public static bool DeleteFlow(string flowid)
        {
            // A soft delete: the row stays and only ISUSED goes to 0, which hides the flow from
            // GetFlowByUnitID and GetFlowNodeInfo, since both filter on ISUSED = 1.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            string fullPara = string.Format(@"UPDATE Sys_Flow
                  SET ISUSED = 0
                  WHERE FLOWID = {0}", SqlNumber(flowid));

            dbo.BeginTransaction();

            // A single UPDATE in its own transaction; EndTransaction commits when the command
            // reports success and rolls back otherwise.
            bool success = dbo.ExcuteCommand(fullPara);

            dbo.EndTransaction(success);

            return success;
        }

        /// <summary>
        /// 删除之前保存的流程节点之前相关定义信息
        /// </summary>
        /// <param name="flowid">流程主键</param>
        /// <returns>成功返回ture失败返回false</returns>
        public static bool DeleteForEdit(string flowid)
        {
            // Removes the flow's nodes, conditions and arrows but keeps the Sys_Flow row itself,
            // leaving the flow with no definition until child rows are saved again.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(flowid))
            {
                throw new Exception("流程主键不能为空!");
            }

            string flowNumber = SqlNumber(flowid);

            string[] strsqls ={ "delete from sys_flownode where flowid=" + flowNumber,
                                "delete from sys_flowcondition where flowid=" + flowNumber,
                                "delete from sys_flowarrow where flowid=" + flowNumber
                              };

            dbo.BeginTransaction();

            // All three deletes run in one transaction and are committed or rolled back together
            // according to the flag.
            bool success = dbo.ExcuteCommands(strsqls);

            dbo.EndTransaction(success);

            return success;
        }
        #endregion

        #endregion

        #region 工作流核心逻辑

        /// <summary>
        /// 获得流程的下一个节点ID
        /// </summary>
        /// <param name="parainfo">参数值,参数名,参数类型</param>
        /// <param name="nodeinfo">节点信息</param>
        /// <returns>返回下一个节点的ID(如果返回-1则表示审批通过)</returns>
        public static decimal GetFlowNextNodeid(NodeParaInfo[] parainfo, NodeInfo nodeinfo)
        {
            // Finds a parameter by name ignoring case; an unknown name yields a default
            // NodeParaInfo whose paraType is false, so that condition's value is then inserted
            // unquoted, as a number.
            GetNodeParaInfo getparainfoFunc = delegate(string paraname)
            {
                foreach (NodeParaInfo item in parainfo)
                {
                    if (item.paraName.ToLower() == paraname.ToLower())
                    {
                        return item;
                    }
                }
                return new NodeParaInfo();
            };

            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            // -1 stays the result when the node has no outgoing arrows or when no arrow's
            // conditions match the parameters.
            decimal nextNodeid = -1;
            try
            {
                #region 生成DataTable

                // One-row table whose columns are the parameters, so each arrow's conditions can
                // be tested as a DataTable.Select filter expression. Column names must equal the
                // PARANAME values used in the conditions, or Select throws and routing fails.
                DataTable dt = new DataTable();

                //生成表结构
                foreach (NodeParaInfo info in parainfo)
                {
                    // paraType true makes a string column and false a decimal column; the same
                    // flag decides below whether a condition value is quoted.
                    DataColumn dc = new DataColumn();
                    dc.ColumnName = info.paraName;
                    if (info.paraType)
                    {
                        dc.DataType = typeof(System.String);
                    }
                    else
                    {
                        dc.DataType = typeof(System.Decimal);
                    }
                    dt.Columns.Add(dc);
                }


                //生成数据行
                DataRow dr = dt.NewRow();
                foreach (NodeParaInfo info in parainfo)
                {
                    if (info.paraType)
                    {
                        dr[info.paraName] = info.paravalue;
                    }
                    else
                    {
                        //尝试转化
                        try
                        {
                            // A numeric parameter whose text cannot be converted is stored as 0;
                            // for example paravalue abc tested by amount > 0 evaluates false
                            // instead of failing.
                            dr[info.paraName] = Convert.ToDecimal(info.paravalue);
                        }
                        catch (Exception)
                        {
                            dr[info.paraName] = 0;
                        }
                    }
                }
                dt.Rows.Add(dr);
                #endregion

                if (!nodeinfo.bl)
                {
                    nextNodeid = -1;
                }

                //获取下一个节点信息
                string ssql = string.Empty;
                // Outgoing arrows are those whose BEGINNODE is the current node; they are tested
                // in the order the query returns them, and the first whose conditions match wins.
                ssql = "select * from sys_flowarrow  where beginnode = " + nodeinfo.nodeid.ToString();

                //获取流程信息
                Sys_FlowArrow sysFlowarrow = dbo.Read<Sys_FlowArrow>("Sys_FlowArrow", ssql);
                if (sysFlowarrow._Sys_FlowArrow.Rows.Count <= 0)
                {
                    nextNodeid = -1;
                }

                foreach (Sys_FlowArrow.Sys_FlowArrowRow drFlowarrow in sysFlowarrow._Sys_FlowArrow.Rows)
                {
                    ssql = "select * from sys_flowcondition  where arrowid = " + drFlowarrow.ArrowId.ToString();

                    Sys_FlowCondition sysFlowcondition = dbo.Read<Sys_FlowCondition>("Sys_FlowCondition", ssql);

                    string strCondition = string.Empty;
                    // The filter starts as 1 = 1 so each clause can be appended with its
                    // connector, and an arrow with no usable conditions matches at once. Example:
                    // rows (no connector, amount, >, 1000) and (or, bracket, kind, =, A, bracket)
                    // build roughly 1 = 1 and amount > 1000 or ( kind = 'A' ).
                    strCondition = " 1 = 1 ";
                    foreach (Sys_FlowCondition.Sys_FlowConditionRow drSysFlowcondition in sysFlowcondition._Sys_FlowCondition.Rows)
                    {
                        // Rows lacking a parameter name, operator or value are skipped entirely,
                        // their brackets included.
                        if (!string.IsNullOrEmpty(drSysFlowcondition["paraname"].ToString()) &&
                           !string.IsNullOrEmpty(drSysFlowcondition["operator"].ToString()) &&
                           !string.IsNullOrEmpty(drSysFlowcondition["conditionvalue"].ToString()))
                        {
                            #region 拼条件
                            if (drSysFlowcondition["connection"].ToString() == string.Empty)
                            {
                                // An empty connector defaults to and; this writes into the
                                // in-memory condition row, not the database.
                                drSysFlowcondition["connection"] = "and";
                            }
                            strCondition += " " + drSysFlowcondition["connection"].ToString() + " ";
                            strCondition += " " + drSysFlowcondition["leftbracket"].ToString() + " ";
                            strCondition += " " + drSysFlowcondition["paraname"].ToString() + " ";
                            strCondition += " " + drSysFlowcondition["operator"].ToString() + " ";
                            if (getparainfoFunc.Invoke(drSysFlowcondition["paraname"].ToString()).paraType)
                            {
                                // String parameters are quoted with embedded quotes doubled, as
                                // DataTable expression syntax requires; numeric values are
                                // inserted as written.
                                strCondition += " '" + drSysFlowcondition["conditionvalue"].ToString().Replace("'", "''") + "' ";
                            }
                            else
                            {
                                strCondition += " " + drSysFlowcondition["conditionvalue"].ToString() + " ";
                            }

                            strCondition += " " + drSysFlowcondition["rightbracket"].ToString() + " ";
                            #endregion
                        }
                    }

                    // DataTable.Select evaluates the built expression against the single parameter
                    // row; a returned row means this arrow's conditions hold and its ENDNODE is
                    // the next node.
                    if (dt.Select(strCondition).Length > 0)
                    {
                        nextNodeid = drFlowarrow.EndNode;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // -1 means the approval has passed, so a routing error must not fall through to it.
                throw new Exception("流程条件判断失败:" + e.Message, e);
            }

            return nextNodeid;
        }

        /// <summary>
        /// 判断下一个节点是否是普通的节点
        /// </summary>
        /// <param name="nextnodeid"></param>
        /// <returns></returns>
        public static bool IsFlowNode(decimal nextnodeid)
        {
            // Empty, start and end node types are not ordinary nodes; the comparison trims but is
            // case-sensitive, so Start counts as ordinary. An empty scalar result returns false.
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            bool isflownode = false;

            string strquery = string.Format(@"SELECT a.NODETYPE
                  FROM Sys_FlowNode a
                  WHERE a.NodeId= {0}", nextnodeid);

            string nodetype = dbo.QueryScalar(strquery);

            if (string.IsNullOrEmpty(nodetype) || nodetype.Trim() == "start" || nodetype.Trim() == "end")
            {
                isflownode = false;
            }
            else
            {
                isflownode = true;
            }

            return isflownode;
        }

        /// <summary>
        /// 获取流程节点信息
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <param name="functionid">当前功能ID</param>
        /// <returns></returns>
        public static NodeInfo GetFlowNodeInfo(int unitid, string functionid)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            NodeInfo ni = new NodeInfo();
            ni.bl = false;
            #region 获取节点信息

            //获取节点信息
            string strSql = string.Empty;
            // Every node bound to the function in an active flow, across all units, with the code
            // of the unit each flow is ranged to; the caller's unit is matched against these rows
            // below.
            strSql = @"select  b.unitid,b.unitsyscode,c.* 
                    from sys_flow  a join sys_unit b on a.flowunitrange = b.unitid  
                    join sys_flownode c on  a.flowid = c.flowid 
                    where 1 = 1 and a.isused = 1 and c.functionid ='" + SqlText(functionid) + "'";
            DataSet ds = dbo.Read(strSql);
            if (ds.Tables.Count > 0)
            {
                try
                {
                    // Exact match first: a flow ranged to the caller's own unit. When no row
                    // matches, indexing [0] throws and the catch falls back to the prefix search.
                    DataRow dr = ds.Tables[0].Select("unitid = " + unitid.ToString())[0];

                    ni.nodeid = Convert.ToInt32(dr["nodeid"]);
                    ni.flowid = Convert.ToInt32(dr["flowid"]);
                    ni.functionroleid = dr["functionroleid"].ToString();

                    ni.bl = true;
                }
                catch
                {
                    //循环向上找
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Checks whether the caller's unit code starts with this flow's unit code;
                        // a flow ranged to unit code 01 covers a caller unit coded 0103. Rows are
                        // tried in query order and the first hit wins.
                        strSql = "select * from sys_unit b where b.unitsyscode like '" + SqlText(dr["unitsyscode"].ToString()) + "%' and unitid  =" + unitid.ToString();

                        if (dbo.QueryScalar(strSql) != string.Empty)
                        {
                            ni.nodeid = Convert.ToInt32(dr["nodeid"]);
                            ni.flowid = Convert.ToInt32(dr["flowid"]);
                            ni.functionroleid = dr["functionroleid"].ToString();
                            ni.bl = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // A read returning no table throws, whereas rows with no matching unit return a
                // NodeInfo whose bl is false.
                throw new Exception("找不到有效的节点信息!");
            }
            #endregion

            return ni;
        }

        /// <summary>
        /// 判断当前用户是否有当前节点的功能角色的权限
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="ni">当前节点信息</param>
        /// <returns></returns>
        public static bool HaveFunctionRoleRight(string userId, NodeInfo ni)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();
            // A NodeInfo with bl false, as GetFlowNodeInfo returns when no flow covers the unit,
            // never grants the right.
            if (!ni.bl)
            {
                return false;
            }

            #region 检查用户是否有执行权限
            string strroleid = string.Empty;

            if (ni.functionroleid == string.Empty)
            {
                strroleid = ni.functionroleid;
            }
            else
            {
                // functionroleid holds role ids separated by |; each is quoted and comma-joined
                // and the leading comma removed, so 3|7 becomes '3','7'.
                string[] roleidS = ni.functionroleid.Split('|');

                for (int i = 0; i < roleidS.Length; i++)
                {
                    strroleid += ",'" + SqlText(roleidS[i]) + "'";
                }
                strroleid = strroleid.Remove(0, 1);
            }

            string compStr = string.Empty;

            compStr = "select a.roleid, a.rolename, c.userid,c.username  from sys_flowfunctionrole a join sys_funroleuserrelation b on a.roleid =b.roleid join sys_user c on b.userid =c.userid where 1=1 ";

            // An empty functionroleid adds no role filter, so any flow function role the user
            // holds grants the right.
            if (strroleid != string.Empty)
            {
                compStr += " and a.roleid in (" + strroleid + ")";
            }

            compStr += " and c.userid = '" + SqlText(userId) + "'";

            // Any returned row counts as permission; an empty scalar means the user holds none of
            // the listed roles.
            if (dbo.QueryScalar(compStr) == string.Empty)
                return false;

            #endregion

            return true;
        }

        /// <summary>
        /// 检查用户是否有当前单位的权限
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <param name="unitid">单位ID</param>
        /// <returns></returns>
        public static bool HaveUnitRoleRight(string userid, string unitid)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            if (string.IsNullOrEmpty(userid))
            {
                throw new Exception("用户ID不能为空!");
            }

            if (string.IsNullOrEmpty(unitid))
            {
                throw new Exception("单位ID不能为空!");
            }

            #region 检查用户是否有执行权限
            // The unit is granted through any of three routes: a direct user-unit link, a role of
            // the user linked to the unit, or a function grant naming the user; UNION merges them
            // before the unit filter.
            string fullPara = string.Format(@"SELECT unitid 
                  FROM (
                      SELECT unitid 
                      FROM SYS_USERUNITRELATION u   
                      WHERE u.userid = '{0}' 
                      UNION 
                      SELECT unitid 
                      FROM SYS_ROLEUNITRELATION  a
                               JOIN Sys_RoleUserRelation b ON a.RoleID = b.RoleID
                      WHERE b.UserID = '{0}'
                      UNION
                      SELECT unitid
                      FROM Sys_FunctionGrant c
                      WHERE c.UserID = '{0}') a
                  WHERE a.unitid = {1}", SqlText(userid), SqlNumber(unitid));

            string grantedUnitid = dbo.QueryScalar(fullPara);

            if (string.IsNullOrEmpty(grantedUnitid))
            {
                return false;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// 获取资产的待审批数量
        /// </summary>
        /// <param name="userid">当前用户</param>
        /// <param name="unitid">当前单位</param>
        /// <returns>配置待审批数量,出租出借待审批数量,处置待审批数量</returns>
        public static int[] GetWaitAuditNum(string userid, string unitid)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            int[] wfcount = new int[3];

            if (string.IsNullOrEmpty(userid))
            {
                throw new Exception("不能没有用户ID!");
            }

            if (string.IsNullOrEmpty(unitid))
            {
                throw new Exception("不能没有单位ID!");
            }

            string fullPara = string.Empty;

            #region 检查用户是否有访问待审批的菜单的权限
            // Without the function named 5 at this unit the user sees no counts; the zero-filled
            // array is returned without further queries.
            fullPara = string.Format(@"SELECT a.FunctionName
                  FROM Sys_UserFunctionUnitRelation a
                  WHERE a.FunctionName = '5' AND a.USERID = '{0}' AND a.UNITID = {1}", SqlText(userid), SqlNumber(unitid));

            string fatherfunctionname = dbo.QueryScalar(fullPara);

            List<string> functionnameList = new List<string>();


            if (string.IsNullOrEmpty(fatherfunctionname))
            {
                return wfcount;
            }
            #endregion


            #region 获取当前用户所属具备流程项的功能
            // Function names ending in Flow, from direct grants at this unit and from the user's
            // roles; the role branch carries no unit condition.
            fullPara = string.Format(@"SELECT a.functionname
                      FROM (
                          SELECT DISTINCT(functionname) 
                          FROM Sys_UserFunctionUnitRelation 
                          WHERE userid = '{0}' and unitid = {1}
                          UNION 
                          SELECT functionname 
                          FROM SYS_ROLEFUNCTIONUNITRELATION rf  
                          WHERE rf.roleid IN (SELECT roleid FROM SYS_ROLEUSERRELATION r WHERE r.userid='{0}')
                      ) a
                      WHERE a.functionname LIKE '%Flow'", SqlText(userid), SqlNumber(unitid));

            Sys_UserFunctionUnitRelation sysUFUnitR = new Sys_UserFunctionUnitRelation();
            sysUFUnitR = dbo.Read<Sys_UserFunctionUnitRelation>(sysUFUnitR._Sys_UserFunctionUnitRelation.TableName, fullPara);

            foreach (Sys_UserFunctionUnitRelation.Sys_UserFunctionUnitRelationRow row in sysUFUnitR._Sys_UserFunctionUnitRelation.Rows)
            {
                functionnameList.Add(row.FunctionName);
            }
            #endregion


            #region 获取节点信息
            //取得单位编码
            fullPara = string.Format(@"SELECT UNITSYSCODE 
                     FROM SYS_UNIT 
                     WHERE UNITID = {0}", SqlNumber(unitid));

            string unitsyscode = dbo.QueryScalar(fullPara);

            foreach (string functionname in functionnameList)
            {
                // Each function name is resolved to its node for this unit; int.Parse throws on a
                // non-integer unitid, and GetFlowNodeInfo throws when its read returns no table.
                NodeInfo ni = GetFlowNodeInfo(int.Parse(unitid), functionname);
                //判断流程类型
                if (functionname.Contains("DeployFlow"))
                {
                    #region 查询当前节点符合条件的单据数量
                    // Counts unaudited detail rows (ISAUDIT = 0) at the resolved node whose
                    // applicant unit code starts with this unit's code and whose MAKERDATE is not
                    // after today, compared as an unquoted eight-digit yyyyMMdd number.
                    fullPara = string.Format(@"SELECT a.*
                         FROM AST_CFGAUDIT a 
                                  JOIN AST_CFGAUDITDETAIL b ON a.AUDITID = b.AUDITID
                                  JOIN SYS_UNIT c ON a.APPLYUNITID  = c.UNITID 
                         WHERE b.CURNODEID = {0} AND C.UNITSYSCODE LIKE '{1}%'
                               AND a.MAKERDATE <= {2} AND b.ISAUDIT = 0", ni.nodeid, SqlText(unitsyscode), DateTime.Now.ToString("yyyyMMdd"));
                    fullPara = string.Format(@"SELECT COUNT(a.AUDITID)
                          FROM ({0}) a", fullPara);

                    // += adds, so several function names containing DeployFlow sum into slot 0;
                    // names matching none of the three branches are skipped. The lease and dispose
                    // branches fill slots 1 and 2 the same way.
                    wfcount[0] += dbo.QueryScalar<int>(fullPara);

                    #endregion
                }
                else if (functionname.Contains("LeaseFlow"))
                {
                    #region 查询当前节点符合条件的单据数量
                    fullPara = string.Format(@"SELECT a.*
                         FROM AST_LEASEAUDIT a 
                                  JOIN AST_LEASEAUDITDETAIL b ON a.AUDITID = b.AUDITID
                                  JOIN SYS_UNIT c ON a.APPLYUNITID  = c.UNITID
                         WHERE b.CURNODEID = {0} AND C.UNITSYSCODE LIKE '{1}%'
                               AND a.MAKERDATE <= {2} AND b.ISAUDIT = 0", ni.nodeid, SqlText(unitsyscode), DateTime.Now.ToString("yyyyMMdd"));
                    fullPara = string.Format(@"SELECT COUNT(a.AUDITID)
                          FROM ({0}) a", fullPara);

                    wfcount[1] += dbo.QueryScalar<int>(fullPara);

                    #endregion
                }
                else if (functionname.Contains("DisposeFlow"))
                {
                    #region 查询当前节点符合条件的单据数量

                    fullPara = string.Format(@"SELECT a.*
                         FROM AST_DISPOSEAUDIT a 
                               JOIN AST_DISPOSEAUDITDETAIL b ON a.AUDITID = b.AUDITID 
                               JOIN SYS_UNIT c ON a.APPLYUNITID  = c.UNITID 
                         WHERE b.CURNODEID = {0} AND C.UNITSYSCODE LIKE '{1}%'
                               AND a.MAKERDATE <= {2} AND b.ISAUDIT = 0", ni.nodeid, SqlText(unitsyscode), DateTime.Now.ToString("yyyyMMdd"));

                    fullPara = string.Format(@"SELECT COUNT(a.AUDITID)
                          FROM ({0}) a", fullPara);

                    wfcount[2] += dbo.QueryScalar<int>(fullPara);
                    #endregion
                }
            }

            #endregion

            return wfcount;
        }

        /// <summary>
        /// 获取资产的待审批数量
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <param name="userid">用户ID</param>
        /// <param name="isShow">是否显示</param>
        /// <returns>配置待审批数量,出租出借待审批数量,处置待审批数量</returns>
        public static int[] GetWaitAuditNumNew(string unitid, string userid,out bool[] isShow)
        {
            IDbOperator dbo = DataBaseVar.GetGlobalDbOperator();

            int[] wfcount = new int[3];

            // All three flags start false and are set only by exact function-name matches below;
            // the counts are computed whatever the flags are.
            isShow = new bool[3];

            if (string.IsNullOrEmpty(userid))
            {
                throw new Exception("不能没有用户ID!");
            }

            if (string.IsNullOrEmpty(unitid))
            {
                throw new Exception("不能没有单位ID!");
            }

            #region 参数声明
            
            string fullPara = string.Empty;//完整的更新条件(用于查询的SQL语句)
            
            string unitSysCode = string.Empty;//用户所属单位编码
            
            string postIDS = string.Empty;//查询岗位ID的SQL语句

            // These three names serve both as FunctionId values in Sys_FlowFunctionRole_New and as
            // the switch labels below; their order 0, 1, 2 matches the returned counts and isShow.
            string[] wfName = new string[3] { "资产配置流程", "资产出租出借流程", "资产处置流程" };

            #endregion


            #region 检查用户是否有访问待审批的菜单的权限

            // Union of functions granted directly at this unit and through the user's roles at
            // this unit, limited to names ending in Flow.
            fullPara = string.Format(@"SELECT a.FunctionName
                  FROM Sys_UserFunctionUnitRelation a
                  WHERE a.UserID = '{0}' AND a.UnitID = {1}
                        AND a.FunctionName LIKE '%Flow'
                  UNION
                  SELECT a.FunctionName
                  FROM Sys_RoleFunctionUnitRelation a
                           JOIN Sys_RoleUserRelation b ON a.RoleID = b.RoleID
                  WHERE b.UserID = '{0}' AND a.UnitID = {1}
                        AND a.FunctionName LIKE '%Flow'", SqlText(userid), SqlNumber(unitid));

            Sys_UserFunctionUnitRelation sysUFUnitR = new Sys_UserFunctionUnitRelation();
            sysUFUnitR = dbo.Read<Sys_UserFunctionUnitRelation>("Sys_UserFunctionUnitRelation", fullPara);

            foreach (Sys_UserFunctionUnitRelation.Sys_UserFunctionUnitRelationRow row in sysUFUnitR._Sys_UserFunctionUnitRelation)
            {
                // Names are trimmed and compared exactly; each match sets one flag and continue
                // skips the remaining checks.
                if (row.FunctionName.Trim() == "Ast_71_DeployFlow")
                {
                    isShow[0] = true;
                    continue;
                }

                if (row.FunctionName.Trim() == "Ast_72_LeaseFlow")
                {
                    isShow[1] = true;
                    continue;
                }

                if (row.FunctionName.Trim() == "Ast_73_DisposeFlow")
                {
                    isShow[2] = true;
                    continue;
                }
            }

            #endregion


            #region 获取节点信息

            fullPara = string.Format(@"SELECT a.UnitSysCode
                  FROM Sys_Unit a
                  WHERE a.UnitID = {0}", SqlNumber(unitid));

            unitSysCode = dbo.QueryScalar(fullPara);

            foreach (string wf in wfName)
            {
                // postIDS is SQL text, not a list: it is embedded as a subquery inside IN (...)
                // below, selecting the enabled, active posts of this workflow that the user holds.
                postIDS = string.Format(@"SELECT a.postid
                      FROM Sys_FlowFunctionRole_New a 
                               JOIN Sys_FunroleUserRelation_New b 
                                 ON a.postid = b.postid 
                      WHERE a.FunctionId = '{0}' and b.userid = '{1}' 
                            and a.status = 1 and a.enable = 1", wf, SqlText(userid));

                switch (wf)
                {
                    case "资产配置流程":
                        #region 查询当前节点符合条件的单据数量
                        // Counts open audits (Enable = 1, IsEndAudit = 0) whose applicant unit
                        // code starts with this unit's code and whose latest detail
                        // (NextAuditItemID IS NULL) is held by the user at post -1 with no next
                        // post or auditor, or is sent to the user at one of their posts.
                        fullPara = string.Format(@" SELECT A.AUDITID,A.AuditCode,A.ApplyUnitID,A.Abstract,A.UnitMaker,A.FinMaker,A.Declarer,A.DeclareDate,A.IsEndAudit,C.UnitName AS ApplyUnitName,
                                      B.AuditItemID,B.AuditUnitID,B.NowPostID,B.NowAuditorID,B.NowAuditIdear,B.NextAuditItemID,B.AuditDate,B.NextPostID,B.NextAuditorID,
                                      D.PostName AS NextPostName
                               FROM Ast_CfgAudit_New A 
                                           JOIN Ast_CfgAuditDetail_New B 
                                             ON A.AUDITID = B.AUDITID 
                                           JOIN Sys_Unit C 
                                             ON A.ApplyUnitID = C.UNITID
                                      LEFT JOIN Sys_FlowFunctionRole_New D
                                             ON B.NextPostID = D.PostID
                               WHERE A.Enable = 1 AND C.UnitSysCode LIKE '{0}%' AND A.IsEndAudit = 0 AND B.NextAuditItemID IS NULL AND
                                     ((B.NowPostID = -1 AND B.NowAuditorID = '{1}' AND B.NextPostID IS NULL AND (B.NextAuditorID IS NULL OR B.NextAuditorID = ''))
                                      OR (B.NextPOSTID IN ({2}) AND B.NextAuditorID = '{1}'))", SqlText(unitSysCode), SqlText(userid), postIDS);
                        fullPara = string.Format(@"SELECT COUNT(A.AUDITID) FROM ({0}) A", fullPara);

                        // Plain assignment: each workflow is counted once, unlike GetWaitAuditNum,
                        // which adds up per function name.
                        wfcount[0] = dbo.QueryScalar<int>(fullPara);
                        #endregion 
                        break;

                    case "资产出租出借流程":
                        #region 查询当前节点符合条件的单据数量
                        // Same filter as the configuration case, over the lease audit tables,
                        // stored in slot 1.
                        fullPara = string.Format(@" SELECT A.AUDITID,A.AuditCode,A.ApplyUnitID,A.Abstract,A.UnitMaker,A.FinMaker,A.Declarer,A.DeclareDate,A.IsEndAudit,C.UnitName AS ApplyUnitName,
                                      B.AuditItemID,B.AuditUnitID,B.NowPostID,B.NowAuditorID,B.NowAuditIdear,B.NextAuditItemID,B.AuditDate,B.NextPostID,B.NextAuditorID,
                                      D.PostName AS NextPostName
                               FROM Ast_LeaseAudit_New A 
                                           JOIN Ast_LeaseAuditDetail_New B 
                                             ON A.AUDITID = B.AUDITID 
                                           JOIN Sys_Unit C 
                                             ON A.ApplyUnitID = C.UNITID
                                      LEFT JOIN Sys_FlowFunctionRole_New D
                                             ON B.NextPostID = D.PostID
                               WHERE A.Enable = 1 AND C.UnitSysCode LIKE '{0}%' AND A.IsEndAudit = 0 AND B.NextAuditItemID IS NULL AND
                                     ((B.NowPostID = -1 AND B.NowAuditorID = '{1}' AND B.NextPostID IS NULL AND (B.NextAuditorID IS NULL OR B.NextAuditorID = ''))
                                      OR (B.NextPOSTID IN ({2}) AND B.NextAuditorID = '{1}'))", SqlText(unitSysCode), SqlText(userid), postIDS);
                        fullPara = string.Format(@"SELECT COUNT(A.AUDITID) FROM ({0}) A", fullPara);

                        wfcount[1] = dbo.QueryScalar<int>(fullPara);
                        #endregion
                        break;

                    case "资产处置流程":
                        #region 查询当前节点符合条件的单据数量
                        // Same filter again over the dispose audit tables, stored in slot 2.
                        fullPara = string.Format(@" SELECT A.AUDITID,A.AuditCode,A.ApplyUnitID,A.Abstract,A.UnitMaker,A.FinMaker,A.Declarer,A.DeclareDate,A.IsEndAudit,C.UnitName AS ApplyUnitName,
                                      B.AuditItemID,B.AuditUnitID,B.NowPostID,B.NowAuditorID,B.NowAuditIdear,B.NextAuditItemID,B.AuditDate,B.NextPostID,B.NextAuditorID,
                                      D.PostName AS NextPostName
                               FROM Ast_DisPoseAudit_New A 
                                           JOIN Ast_DisPoseAuditDetail_New B 
                                             ON A.AUDITID = B.AUDITID 
                                           JOIN Sys_Unit C 
                                             ON A.ApplyUnitID = C.UNITID
                                      LEFT JOIN Sys_FlowFunctionRole_New D
                                             ON B.NextPostID = D.PostID
                               WHERE A.Enable = 1 AND C.UnitSysCode LIKE '{0}%' AND A.IsEndAudit = 0 AND B.NextAuditItemID IS NULL AND
                                     ((B.NowPostID = -1 AND B.NowAuditorID = '{1}' AND B.NextPostID IS NULL AND (B.NextAuditorID IS NULL OR B.NextAuditorID = ''))
                                      OR (B.NextPOSTID IN ({2}) AND B.NextAuditorID = '{1}'))", SqlText(unitSysCode), SqlText(userid), postIDS);
                        fullPara = string.Format(@"SELECT COUNT(A.AUDITID) FROM ({0}) A", fullPara);

                        wfcount[2] = dbo.QueryScalar<int>(fullPara);
                        #endregion 
                        break;
                }
            }

            #endregion

            return wfcount;
        }

        #endregion

        #region SQL值处理

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="value">字符串值</param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Null becomes an empty string and each single quote is doubled so the value stays
            // inside one SQL string literal, e.g. a'b becomes a''b; the surrounding quotes are
            // left to the caller.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 将数值型参数转换为SQL数值文本,无法识别时返回NULL
        /// </summary>
        /// <param name="value">数值字符串</param>
        /// <returns></returns>
        private static string SqlNumber(string value)
        {
            decimal number;
            // After trimming, only an optional leading sign and a decimal point are accepted, in
            // invariant culture: " -12.50 " gives -12.50, while 1,000, 1e3 and empty text give
            // NULL.
            if (value != null && decimal.TryParse(value.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            // NULL is returned as SQL text, so the callers' = NULL comparisons match no rows
            // instead of failing.
            return "NULL";
        }

        #endregion

        /// <summary>
        /// Signature of the case-insensitive parameter lookup built inside GetFlowNextNodeid.
        /// </summary>
        private delegate NodeParaInfo GetNodeParaInfo(string paraname);

        /// <summary>
        /// 节点信息
        /// </summary>
        public struct NodeInfo
        {
            public int flowid;
            /// <summary>
            /// Id of the current node, used as the BEGINNODE that GetFlowNextNodeid routes from.
            /// </summary>
            public int nodeid;
            /// <summary>
            /// Role ids separated by |, as split by HaveFunctionRoleRight; empty means that method
            /// applies no role filter.
            /// </summary>
            public string functionroleid;
            /// <summary>
            /// True only when GetFlowNodeInfo found a node.
            /// </summary>
            public bool bl;
        }

        /// <summary>
        /// 节点参数信息
        /// </summary>
        public struct NodeParaInfo
        {
            /// <summary>
            /// Raw text; numeric parameters are converted to decimal, falling back to 0.
            /// </summary>
            public string paravalue;
            /// <summary>
            /// Becomes the DataTable column name that condition PARANAME values refer to.
            /// </summary>
            public string paraName;
            /// <summary>
            /// True for text compared as a quoted string, false for a decimal compared unquoted.
            /// </summary>
            public bool paraType;
        }
    }
}
