/*
 * Tests role maintenance, role and user rights, joint rights and function-role membership. Each
 * case runs against a seed of units Head > Branch plus the separate Other, roles clerk and viewer
 * plus the disabled old, and users zhang in Branch and li in Other, with zhang in clerk. Saving
 * rights replaces the stored unit set outright, but replaces function rows only for the unit
 * passed in. FailingInserts runs a save with one target table singled out. The unchanged sets
 * afterwards show that a failed save leaves the earlier rights in place.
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
    public class RoleRightTests : DbTest
    {
        public RoleRightTests()
        {
            Exec("INSERT INTO sys_unit (UnitID, UnitName, UnitSysCode, UnitLevel, Enable) VALUES "
                + "(1, 'Head', '001', 1, 1), (2, 'Branch', '001001', 2, 1), (3, 'Other', '002', 1, 1)",
                "INSERT INTO sys_role (RoleID, RoleName, UnitID, Enable) VALUES ('clerk', 'Clerk', 1, 1), ('viewer', 'Viewer', 2, 1), ('old', 'Old', 1, 0)",
                "INSERT INTO sys_user (UserID, UserName, UnitID) VALUES ('zhang', 'Zhang', 2), ('li', 'Li', 3)",
                "INSERT INTO sys_roleuserrelation VALUES ('clerk', 'zhang')");
        }

        [Fact]
        public void RolesAreAddedEditedListedAndDeleted()
        {
            // The disabled role "old" counts as not existing.
            Assert.True(RoleMethod.ExistsRole("clerk"));
            Assert.False(RoleMethod.ExistsRole("old"));
            Sys_Role role = new Sys_Role();
            role._Sys_Role.Rows.Add("auditor", "Auditor", 1, 1);
            Assert.True(RoleMethod.AddRole(role));
            Sys_Role again = new Sys_Role();
            again._Sys_Role.Rows.Add("clerk", "Clerk 2", 1, 1);
            // A duplicate RoleID makes AddRole return false rather than throw.
            Assert.False(RoleMethod.AddRole(again));

            Sys_Role read = RoleMethod.GetRoleByRoleID("auditor");
            Assert.Equal("Head", read._Sys_Role[0]["UNITNAME"]);
            read._Sys_Role[0]["RoleName"] = "Chief auditor";
            Assert.True(RoleMethod.ModiRole(read));
            Assert.Equal("Chief auditor", Scalar("SELECT RoleName FROM sys_role WHERE RoleID = 'auditor'"));

            int total = 0;
            // Unit 1 holds clerk and auditor (old is disabled), so a page of size 1 returns one
            // row while total reports 2. A null unit lists every enabled role.
            DataSet page = RoleMethod.GetRole(0, 1, ref total, "1");
            Assert.Single(page.Tables[0].Rows);
            Assert.Equal(2, total);
            Assert.Equal(new[] { "auditor", "clerk", "viewer" }, Sorted(RoleMethod.GetRole(0, 10, ref total, null).Tables[0], "RoleID"));
            Assert.Equal("clerk", RoleMethod.GetRoleByUserID("zhang")._Sys_Role[0].RoleID);

            Assert.True(RoleMethod.DelRole("auditor"));
            Assert.Throws<Exception>(() => RoleMethod.GetRoleByRoleID("auditor"));
        }

        [Fact]
        public void RoleRightsReplaceTheOldSet()
        {
            // Before the save clerk has unit 3, Old_Fn under unit 1 and Kept_Fn under unit 2.
            // Afterwards the units are exactly 1 and 2, while only the unit-1 functions were
            // swapped, so Kept_Fn survives.
            Exec("INSERT INTO sys_roleunitrelation VALUES ('clerk', 3)",
                "INSERT INTO sys_rolefunctionunitrelation VALUES ('clerk', 1, 'Old_Fn'), ('clerk', 2, 'Kept_Fn')");
            Sys_RoleUnitRelation units = new Sys_RoleUnitRelation();
            units._Sys_RoleUnitRelation.Rows.Add("clerk", 1);
            units._Sys_RoleUnitRelation.Rows.Add("clerk", 2);
            Sys_RoleFunctionUnitRelation functions = new Sys_RoleFunctionUnitRelation();
            functions._Sys_RoleFunctionUnitRelation.Rows.Add("clerk", 1, "Ast_01");
            Assert.True(RightMethod.SaveRoleRight(units, functions, "clerk", "1"));

            Assert.Equal(new[] { "1", "2" }, Sorted(RightMethod.GetRoleUnit("clerk", null).Tables[0], "UnitID"));
            Assert.Equal(new[] { "Ast_01" }, Sorted(RightMethod.GetRoleFunction("clerk", "1").Tables[0], "FunctionName"));
            Assert.Equal(new[] { "Ast_01", "Kept_Fn" }, Sorted(RightMethod.GetRoleFunction("clerk", null).Tables[0], "FunctionName"));

            units = new Sys_RoleUnitRelation();
            units._Sys_RoleUnitRelation.Rows.Add("clerk", 3);
            functions = new Sys_RoleFunctionUnitRelation();
            functions._Sys_RoleFunctionUnitRelation.Rows.Add("clerk", 1, "Ast_02");
            // Each failing save must leave both sets exactly as the previous successful save wrote
            // them.
            Assert.NotNull(FailingInserts("sys_roleunitrelation", () => RightMethod.SaveRoleRight(units, null, "clerk", "1")));
            Assert.NotNull(FailingInserts("sys_rolefunctionunitrelation", () => RightMethod.SaveRoleRight(null, functions, "clerk", "1")));
            Assert.Equal(new[] { "1", "2" }, Sorted(RightMethod.GetRoleUnit("clerk", null).Tables[0], "UnitID"));
            Assert.Equal(new[] { "Ast_01", "Kept_Fn" }, Sorted(RightMethod.GetRoleFunction("clerk", null).Tables[0], "FunctionName"));

            // DelRoleFun clears functions for one unit only. DelRoleUnit clears every unit of the
            // role.
            Assert.True(RightMethod.DelRoleFun("clerk", "1"));
            Assert.Equal(new[] { "Kept_Fn" }, Sorted(RightMethod.GetRoleFunction("clerk", null).Tables[0], "FunctionName"));
            Assert.True(RightMethod.DelRoleUnit("clerk"));
            Assert.Empty(RightMethod.GetRoleUnit("clerk", null)._Sys_RoleUnitRelation.Rows);
        }

        [Fact]
        public void UserRightsReplaceTheOldSet()
        {
            Exec("INSERT INTO sys_userunitrelation VALUES ('zhang', 3)",
                "INSERT INTO sys_userfunctionunitrelation VALUES ('zhang', 2, 'Old_Fn'), ('zhang', 1, 'Kept_Fn')");
            Sys_UserUnitRelation units = new Sys_UserUnitRelation();
            units._Sys_UserUnitRelation.Rows.Add("zhang", 2);
            Sys_UserFunctionUnitRelation functions = new Sys_UserFunctionUnitRelation();
            functions._Sys_UserFunctionUnitRelation.Rows.Add("zhang", 2, "Ast_01");
            functions._Sys_UserFunctionUnitRelation.Rows.Add("zhang", 2, "Ast_02");
            Assert.True(RightMethod.SaveUserRight(units, functions, "zhang", "2"));

            Assert.Equal(new[] { "2" }, Sorted(RightMethod.GetUserUnit("zhang", null).Tables[0], "UnitID"));
            Assert.Equal(new[] { "Ast_01", "Ast_02" }, Sorted(RightMethod.GetUserFuction("zhang", "2").Tables[0], "FunctionName"));
            // Three rows result: the two new unit-2 functions plus Kept_Fn under unit 1, while
            // Old_Fn was replaced.
            Assert.Equal(3, RightMethod.GetUserFuction("zhang", null)._Sys_UserFunctionUnitRelation.Rows.Count);

            units = new Sys_UserUnitRelation();
            units._Sys_UserUnitRelation.Rows.Add("zhang", 3);
            functions = new Sys_UserFunctionUnitRelation();
            functions._Sys_UserFunctionUnitRelation.Rows.Add("zhang", 2, "Ast_03");
            Assert.NotNull(FailingInserts("sys_userunitrelation", () => RightMethod.SaveUserRight(units, null, "zhang", "2")));
            Assert.NotNull(FailingInserts("sys_userfunctionunitrelation", () => RightMethod.SaveUserRight(null, functions, "zhang", "2")));
            Assert.Equal(new[] { "2" }, Sorted(RightMethod.GetUserUnit("zhang", null).Tables[0], "UnitID"));
            Assert.Equal(3, RightMethod.GetUserFuction("zhang", null)._Sys_UserFunctionUnitRelation.Rows.Count);

            Assert.True(RightMethod.DelUserFun("zhang", "2"));
            Assert.Equal(new[] { "Kept_Fn" }, Sorted(RightMethod.GetUserFuction("zhang", null).Tables[0], "FunctionName"));
            Assert.True(RightMethod.DelUserUnit("zhang"));
            Assert.Empty(RightMethod.GetUserUnit("zhang", null)._Sys_UserUnitRelation.Rows);
        }

        [Fact]
        public void JointRightsJoinOwnAndRoleRights()
        {
            Exec("INSERT INTO sys_userunitrelation VALUES ('zhang', 3)",
                "INSERT INTO sys_roleunitrelation VALUES ('clerk', 1), ('clerk', 3)",
                "INSERT INTO sys_userfunctionunitrelation VALUES ('zhang', 3, 'Own_Fn'), ('zhang', 1, 'Elsewhere_Fn')",
                "INSERT INTO sys_rolefunctionunitrelation VALUES ('clerk', 1, 'Role_Fn')");
            // Joint units merge zhang's own unit 3 with clerk's units 1 and 3, and unit 3 appears
            // once.
            Assert.Equal(new[] { "1", "3" }, Sorted(RightMethod.GetUserJointUnit("zhang").Tables[0], "unitid"));
            Assert.Throws<Exception>(() => RightMethod.GetUserJointUnit(""));
            // For unit 3 the result contains zhang's Own_Fn and clerk's Role_Fn, stored under unit
            // 1, but not zhang's own Elsewhere_Fn, also stored under unit 1.
            Assert.Equal(new[] { "Own_Fn", "Role_Fn" }, Sorted(RightMethod.GetUserJointFunction("zhang", "3").Tables[0], "functionname"));
        }

        [Fact]
        public void FunctionRoleMembers()
        {
            Exec("INSERT INTO sys_person (PersonID, PersonName, UnitID, DeptID) VALUES (10, 'P10', 2, 5), (11, 'P11', 2, 5), (12, 'P12', 3, 6)",
                "INSERT INTO sys_funroleuserrelation VALUES ('5', 'li')");
            Sys_FunroleUserRelation members = new Sys_FunroleUserRelation();
            members._Sys_FunroleUserRelation.Rows.Add("5", "zhang");
            Assert.True(FunroleUserRelationMethod.SaveFunroleUserRelation(DialogManner.NewDialog, members, "zhang", "5"));
            // Saving an empty member set throws.
            Assert.Throws<Exception>(() => FunroleUserRelationMethod.SaveFunroleUserRelation(DialogManner.NewDialog, new Sys_FunroleUserRelation(), "zhang", "5"));
            members = new Sys_FunroleUserRelation();
            members._Sys_FunroleUserRelation.Rows.Add("5", "zhang");
            // Resaving zhang with inserts failing must not duplicate or lose the member, as the
            // list of li and zhang below shows.
            Assert.NotNull(FailingInserts("sys_funroleuserrelation", () => FunroleUserRelationMethod.SaveFunroleUserRelation(DialogManner.NewDialog, members, "zhang", "5")));

            Assert.Equal(new[] { "li", "zhang" }, Sorted(FunroleUserRelationMethod.GetFunroleUserRelationByRoleid("5", null, null).Tables[0], "UserID"));
            // Filtering by unit 1 keeps zhang, who is in Branch under Head, and drops li, who is
            // in Other. Each row carries the unit name.
            Sys_FunroleUserRelation inUnit = FunroleUserRelationMethod.GetFunroleUserRelationByRoleid("5", null, "1");
            Assert.Equal(new[] { "zhang" }, Sorted(inUnit.Tables[0], "UserID"));
            Assert.Equal("Branch", inUnit._Sys_FunroleUserRelation[0]["unitname"]);

            Exec("INSERT INTO sys_funroleuserrelation VALUES ('6', '10')");
            // Persons 10 and 11 are in unit 2, department 5. Person 10 already belongs to role 6,
            // so only 11 is offered.
            Assert.Equal(new[] { "11" }, Sorted(FunroleUserRelationMethod.GetPerson("6", "2", "5").Tables[0], "personid"));

            Assert.True(FunroleUserRelationMethod.DelByRoleid("5", "zhang"));
            Assert.Equal(new[] { "li" }, Sorted(FunroleUserRelationMethod.GetFunroleUserRelationByRoleid("5", null, null).Tables[0], "UserID"));
        }
    }
}
