/*
 * Checks account services in UserMethod for system users in sys_user and asset persons in
 * ast_person. It covers sign-in, password change, adding, editing and soft-deleting users, listing
 * users by unit or role, copying permissions, and device keys. The constructor seeds the unit tree
 * Head (1) > Branch (2) plus Other (3). It also seeds five users, all with the same DES-encrypted
 * password, and the roles clerk and Administrator. UserValidate and AutoLoginSys return role and
 * post lists through ref strings. The tests check those strings as well as exceptions, return
 * values and table contents.
 */
using System;
using System.Data;
using System.Linq;
using GarveVik.Base.Security;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Data.SysManage;
using Xunit;

namespace GarveVik.Biz.SysManage.Tests
{
    public class UserTests : DbTest
    {
        /// <summary>
        /// The stored password is the DES form of "pw". Sign-in calls pass the plain "pw".
        /// </summary>
        private static readonly string Pw = En_Decrypt.EncryptByDES("pw");

        public UserTests()
        {
            // User gone is disabled (Enable 0). The clerk role reaches unit 2 only, and zhang
            // holds the post-role '7'.
            Exec("INSERT INTO sys_unit (UnitID, UnitName, UnitSysCode, FatherUnitID, UnitLevel, IsLeaf, Enable) VALUES "
                + "(1, 'Head', '001', 0, 1, 0, 1), (2, 'Branch', '001001', 1, 2, 1, 1), (3, 'Other', '002', 0, 1, 1, 1)",
                "INSERT INTO sys_user (UserID, UserName, UserPsw, UnitID, Enable) VALUES "
                + "('zhang', 'Zhang San', '" + Pw + "', 2, 1), ('wang', 'Wang Wu', '" + Pw + "', 1, 1), "
                + "('li', 'Li Si', '" + Pw + "', 3, 1), ('gone', 'Gone', '" + Pw + "', 2, 0), ('admin1', 'Admin', '" + Pw + "', 1, 1)",
                "INSERT INTO sys_roleuserrelation VALUES ('clerk', 'zhang'), ('clerk', 'wang'), ('Administrator', 'admin1')",
                "INSERT INTO sys_role (RoleID, RoleName, UnitID) VALUES ('clerk', 'Clerk', 1), ('Administrator', 'Admin', 1)",
                "INSERT INTO sys_roleunitrelation VALUES ('clerk', 2)",
                "INSERT INTO sys_flowfunctionrole (RoleID, RoleName) VALUES ('7', 'Auditor')",
                "INSERT INTO sys_funroleuserrelation VALUES ('7', 'zhang')");
        }

        private static Sys_User NewUser(string id, decimal unit)
        {
            Sys_User user = new Sys_User();
            // The values are id, name, the encrypted password, two nulls, the unit, a null and
            // Enable 1.
            user._Sys_User.Rows.Add(id, "New " + id, Pw, null, null, unit, null, 1);
            return user;
        }

        private static Sys_RoleUserRelation Roles(string user, params string[] roles)
        {
            Sys_RoleUserRelation ds = new Sys_RoleUserRelation();
            foreach (string role in roles) ds._Sys_RoleUserRelation.Rows.Add(role, user);
            return ds;
        }

        private static Sys_UserExtInfo Device(string user, string key)
        {
            Sys_UserExtInfo ds = new Sys_UserExtInfo();
            // Stores the key DES-encrypted, the same way device keys are later looked up.
            ds._Sys_UserExtInfo.Rows.Add(user, 2, null, En_Decrypt.EncryptByDES(key));
            return ds;
        }

        [Fact]
        public void UserValidateGivesRolesAndPosts()
        {
            string roles = "", posts = "";
            // The fourth argument "1" signs in from sys_user. zhang is in unit 2, which clerk
            // covers.
            Assert.True(UserMethod.UserValidate("zhang", "pw", "2", "1", ref roles, ref posts));
            // Roles come back comma-terminated. Posts come back as the post-role id alone.
            Assert.Equal("clerk,", roles);
            Assert.Equal("7", posts);
        }

        [Fact]
        public void UserValidateRefusals()
        {
            string roles = "", posts = "";
            Assert.Contains("密码错误", Assert.Throws<Exception>(() => UserMethod.UserValidate("zhang", "bad", "2", "1", ref roles, ref posts)).Message);
            Assert.Contains("用户名不存在", Assert.Throws<Exception>(() => UserMethod.UserValidate("nobody", "pw", "2", "1", ref roles, ref posts)).Message);
            // A disabled user gets the same message as a missing one.
            Assert.Contains("用户名不存在", Assert.Throws<Exception>(() => UserMethod.UserValidate("gone", "pw", "2", "1", ref roles, ref posts)).Message);
            // roles is cleared before each call that gets past the password check, so every call
            // starts from an empty value.
            roles = "";
            // zhang has no right to unit 3.
            Assert.Contains("没有该单位权限", Assert.Throws<Exception>(() => UserMethod.UserValidate("zhang", "pw", "3", "1", ref roles, ref posts)).Message);
            roles = "";
            // admin1 belongs to unit 1 and is refused for unit 2, but accepted for unit 1 on the
            // next call.
            Assert.Contains("不是该单位用户", Assert.Throws<Exception>(() => UserMethod.UserValidate("admin1", "pw", "2", "1", ref roles, ref posts)).Message);
            roles = "";
            Assert.True(UserMethod.UserValidate("admin1", "pw", "1", "1", ref roles, ref posts));
        }

        [Fact]
        public void AssetPersonSignsIn()
        {
            // For asset persons, Left01 holds the login name, Left02 the encrypted password and
            // Left03 the roles.
            Exec("INSERT INTO ast_person (AstPersonID, Left01, Left02, Left03) VALUES (10, 'zhao', '" + Pw + "', 'viewer')",
                "INSERT INTO sys_person (PersonID, PersonName, UnitID) VALUES (10, 'Zhao', 2)");
            string roles = "", posts = "";
            // The fourth argument "0" signs in from ast_person. The roles come back as the Left03
            // text with no trailing comma.
            Assert.True(UserMethod.UserValidate("zhao", "pw", "2", "0", ref roles, ref posts));
            Assert.Equal("viewer", roles);
            // This sign-in takes no password. It still checks the unit: the person is in unit 2,
            // so unit 3 throws.
            Assert.True(UserMethod.OAUserValidate("zhao", "2", "0", ref roles, ref posts));
            Assert.Throws<Exception>(() => UserMethod.OAUserValidate("zhao", "3", "0", ref roles, ref posts));
        }

        [Fact]
        public void UpdatePassWordForBothUserTypes()
        {
            Exec("INSERT INTO ast_person (AstPersonID, Left01, Left02) VALUES (10, 'zhao', '" + Pw + "')");
            // A wrong old password returns false and does not throw.
            Assert.False(UserMethod.UpdatePassWord("zhang", "bad", "new", "1"));
            Assert.True(UserMethod.UpdatePassWord("zhang", "pw", "new", "1"));
            Assert.True(UserMethod.UpdatePassWord("zhao", "pw", "new", "0"));
            // The asset person's new password is stored as the lowercase DES string.
            Assert.Equal(En_Decrypt.EncryptByDES("new").ToLower(), Scalar("SELECT Left02 FROM ast_person WHERE AstPersonID = 10"));
            string roles = "", posts = "";
            // The system user's new password takes effect at once for sign-in.
            Assert.True(UserMethod.UserValidate("zhang", "new", "2", "1", ref roles, ref posts));
        }

        [Fact]
        public void AddUserWithRolesAndDevice()
        {
            Sys_User user = NewUser("sun", 2);
            // One call writes the user row, its role rows and the device row.
            Assert.True(UserMethod.AddUser(user, Roles("sun", "clerk"), Device("sun", "key-sun")));
            Assert.True(UserMethod.ExistsUser("sun"));
            // IsDel returns the Enable value, so "1" means active.
            Assert.Equal("1", UserMethod.IsDel("sun"));
            string roles = "", posts = "";
            Assert.True(UserMethod.UserValidate("sun", "pw", "2", "1", ref roles, ref posts));
            Assert.Equal("clerk,", roles);
            // The device key is stored encrypted in DogInfo.
            Assert.Equal("sun", Scalar("SELECT UserID FROM sys_userextinfo WHERE DogInfo = '" + En_Decrypt.EncryptByDES("key-sun") + "'"));

            Sys_User row = NewUser("zhou", 2);
            // The overload that takes a single row and null role and device sets stores only the
            // user.
            Assert.True(UserMethod.AddUser(row._Sys_User[0], null, null));
            Assert.Equal("New zhou", Scalar("SELECT UserName FROM sys_user WHERE UserID = 'zhou'"));
        }

        [Fact]
        public void AddUserRefusesExistingAndSoftDeletedAccounts()
        {
            // An active existing id is refused.
            Assert.Contains("已经存在", Assert.Throws<Exception>(() => UserMethod.AddUser(NewUser("zhang", 2), null, null)).Message);
            // A soft-deleted id such as gone is refused with its own message and is not brought
            // back.
            Assert.Contains("伪删除", Assert.Throws<Exception>(() => UserMethod.AddUser(NewUser("gone", 2), null, null)).Message);
        }

        [Fact]
        public void ModiUserReplacesRoles()
        {
            Sys_User user = UserMethod.GetUserByUserID("zhang");
            // The read joins the unit name into a UNITNAME column.
            Assert.Equal("Branch", user._Sys_User[0]["UNITNAME"]);
            user._Sys_User[0].UserName = "Zhang Renamed";
            // Saving with a role set replaces the user's roles, so clerk is removed.
            Assert.True(UserMethod.ModiUser(user, Roles("zhang", "auditor", "viewer"), null));
            Assert.Equal("Zhang Renamed", Scalar("SELECT UserName FROM sys_user WHERE UserID = 'zhang'"));
            Assert.Equal("auditor,viewer", Scalar("SELECT GROUP_CONCAT(RoleID ORDER BY RoleID) FROM sys_roleuserrelation WHERE UserID = 'zhang'"));
            Assert.Throws<Exception>(() => UserMethod.GetUserByUserID("nobody"));
        }

        [Fact]
        public void DelUserSoftDeletes()
        {
            Assert.True(UserMethod.DelUser("zhang"));
            // Deleting sets Enable to 0, which IsDel reports as "0", and the user then no longer
            // reads back.
            Assert.Equal("0", UserMethod.IsDel("zhang"));
            Assert.Throws<Exception>(() => UserMethod.GetUserByUserID("zhang"));
        }

        [Fact]
        public void GetUserListsTheUnitSubtree()
        {
            int total = 0;
            DataSet users = UserMethod.GetUser(0, 10, ref total, "1", null, null);
            // For unit "1" the expected list holds wang and zhang. It leaves out the disabled user
            // gone and admin1.
            Assert.Equal(new[] { "wang", "zhang" }, users.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["USERID"]).OrderBy(u => u));
            Assert.Equal(2, total);
            // Start 1 with size 1 returns one row, while the total stays 2.
            Assert.Single(UserMethod.GetUser(1, 1, ref total, "1", null, null).Tables[0].Rows);
            Assert.Equal(2, total);
            // The name and code filters leave only zhang.
            users = UserMethod.GetUser(0, 10, ref total, "1", "Zhang", "zh");
            Assert.Equal("zhang", users.Tables[0].Rows[0]["USERID"]);
            Assert.Equal(1, total);

            // clerk has two users, zhang and wang.
            Assert.Equal(2, UserMethod.GetUserByRoleID("clerk", 0, 10, ref total).Tables[0].Rows.Count);
            Assert.Equal(2, total);
            users = UserMethod.GetUserForUnitid(0, 10, ref total, "1");
            // Only users placed directly in unit 1 are listed here, so zhang of unit 2 is left
            // out.
            Assert.Equal("wang", users.Tables[0].Rows[0]["USERID"]);
            Assert.Equal(1, total);
        }

        [Fact]
        public void CopyUserPowerCopiesEachTable()
        {
            Exec("INSERT INTO sys_userunitrelation VALUES ('zhang', 1), ('zhang', 2), ('wang', 3)",
                "INSERT INTO sys_userfunctionunitrelation VALUES ('wang', 1, 'Ast_01'), ('wang', 1, 'Ast_02')",
                "INSERT INTO sys_roleunitrelation VALUES ('clerk', 1)",
                "INSERT INTO sys_rolefunctionunitrelation VALUES ('clerk', 1, 'Ast_01')");
            // wang's unit rights are replaced by zhang's: wang's 3 is gone and 1 and 2 remain.
            Assert.True(UserMethod.CopyUserPower("user", "unit", "wang", "", "zhang", ""));
            Assert.Equal("1,2", Scalar("SELECT GROUP_CONCAT(UnitID ORDER BY UnitID) FROM sys_userunitrelation WHERE UserID = 'wang'"));
            // wang's function rights for unit 1 are copied to unit 2, giving both rows there.
            Assert.True(UserMethod.CopyUserPower("user", "function", "wang", "2", "", "1"));
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM sys_userfunctionunitrelation WHERE UserID = 'wang' AND UnitID = 2"));
            // viewer receives clerk's units, the seeded 2 and the inserted 1.
            Assert.True(UserMethod.CopyUserPower("role", "unit", "viewer", "", "clerk", ""));
            Assert.Equal("1,2", Scalar("SELECT GROUP_CONCAT(UnitID ORDER BY UnitID) FROM sys_roleunitrelation WHERE RoleID = 'viewer'"));
            // clerk's unit-1 function rights are copied to unit 2 of the same role.
            Assert.True(UserMethod.CopyUserPower("role", "function", "clerk", "2", "", "1"));
            Assert.Equal("Ast_01", Scalar("SELECT FunctionName FROM sys_rolefunctionunitrelation WHERE RoleID = 'clerk' AND UnitID = 2"));
        }

        [Fact]
        public void AutoLoginSysByDeviceKey()
        {
            Assert.True(UserMethod.SaveAuthentication(Device("zhang", "key-1")));
            string roles = "", posts = "";
            // AutoLoginSys takes the plain key, finds the device row for it and returns zhang's
            // user row with the unit name.
            DataSet ds = UserMethod.AutoLoginSys("key-1", ref roles, ref posts);
            Assert.Equal("zhang", ds.Tables[0].Rows[0]["userid"]);
            Assert.Equal("Branch", ds.Tables[0].Rows[0]["unitname"]);
            Assert.Equal("clerk,", roles);
            Assert.Equal("7", posts);
            // An unknown key returns null and does not throw.
            Assert.Null(UserMethod.AutoLoginSys("unknown", ref roles, ref posts));
        }

        [Fact]
        public void DeviceRecordsAreOnePerUser()
        {
            Assert.True(UserMethod.SaveAuthentication(Device("zhang", "key-1")));
            string key = En_Decrypt.EncryptByDES("key-1");
            // The device row can be looked up by user id alone, or by the encrypted key alone on
            // the next line.
            Assert.Equal("zhang", UserMethod.GetAuthentication("zhang", null)._Sys_UserExtInfo[0].UserID);
            Assert.Single(UserMethod.GetAuthentication(null, key)._Sys_UserExtInfo.Rows);
            Assert.True(UserMethod.ValidateAuthentication("wang", key));
            Assert.False(UserMethod.ValidateAuthentication("zhang", key));
            // A key already stored for zhang cannot be saved for another user.
            Assert.Contains("同一个身份认证设备", Assert.Throws<Exception>(() => UserMethod.SaveAuthentication(Device("wang", "key-1"))).Message);
        }
    }
}
