/*
 * Checks the unit-tree services in UnitMethod against a small seeded tree: Finance (1) over
 * Education (2) over School (3) and Hospital (4), plus a second root, Other (5). The constructor
 * also links School and Hospital to ast_unit rows. It ties user zhang to unit 3 directly, and to
 * units 4 and 5 through the role clerk. Each test reads, pages, validates or deletes units and
 * checks the ids, totals and messages it gets back. The paging calls return the full match count
 * through a ref total.
 */
using System;
using System.Data;
using System.Linq;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Data.SysManage;
using Xunit;

namespace GarveVik.Biz.SysManage.Tests
{
    public class UnitTests : DbTest
    {
        public UnitTests()
        {
            // Sequence is 2 for School and 1 for Hospital, so ordered lists put unit 4 before unit
            // 3.
            Exec("INSERT INTO sys_unit (UnitID, UnitName, UnitSysCode, FatherUnitID, UnitLevel, IsLeaf, Sequence, Mnemonics, OrganCode, Enable) VALUES "
                + "(1, 'Finance', '001', 0, 1, 0, 1, 'CZ', 'A0000001', 1), (2, 'Education', '001001', 1, 2, 0, 1, 'JY', 'A0000002', 1), "
                + "(3, 'School', '001001001', 2, 3, 1, 2, 'XX', 'A0000003', 1), (4, 'Hospital', '001001002', 2, 3, 1, 1, 'YY', 'A0000004', 1), "
                + "(5, 'Other', '002', 0, 1, 1, 2, 'QT', 'A0000005', 1)",
                "INSERT INTO ast_unit (AstUnitID, UnitType, Left01) VALUES (3, 'School', '财政部门'), (4, 'Hospital', '主管部门')",
                "INSERT INTO sys_user (UserID, UserName, UnitID) VALUES ('zhang', 'Zhang', 3), ('admin1', 'Admin', 1)",
                "INSERT INTO sys_userunitrelation VALUES ('zhang', 3)",
                "INSERT INTO sys_roleuserrelation VALUES ('clerk', 'zhang')",
                "INSERT INTO sys_roleunitrelation VALUES ('clerk', 4), ('clerk', 5)");
        }

        /// <summary>
        /// Reads UnitID from every row in row order, so the order checks below depend on how each
        /// query sorts.
        /// </summary>
        private static decimal[] Ids(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["UnitID"])).ToArray();
        }

        [Fact]
        public void UnitReads()
        {
            // The unit itself comes first, then its children by Sequence: 2, 4, 3.
            Assert.Equal(new decimal[] { 2, 4, 3 }, Ids(UnitMethod.GetUnitSlefAndChildren("", 2).Tables[0]));
            // The filter is plain SQL added after the query's own conditions, so it must start
            // with " AND".
            Assert.Equal(new decimal[] { 3 }, Ids(UnitMethod.GetUnitSlefAndChildren(" AND IsLeaf = 1 AND UnitID = 3", 2).Tables[0]));
            // An id with no children returns the two root units, 1 and 5.
            Assert.Equal(new decimal[] { 1, 5 }, Ids(UnitMethod.GetUnitChildren(-99).Tables[0]));
            Sys_Unit children = UnitMethod.GetUnitChildren(2);
            Assert.Equal(new decimal[] { 4, 3 }, Ids(children.Tables[0]));
            // Child rows carry a unittype column joined from ast_unit. Row 0 is Hospital because
            // it has the lower Sequence.
            Assert.Equal("Hospital", children._Sys_Unit[0]["unittype"]);
            Assert.Equal("School", UnitMethod.GetUnit(3)._Sys_Unit[0]["unittype"]);
            // An unknown id throws and does not return an empty set.
            Assert.Throws<Exception>(() => UnitMethod.GetUnit(99));
            Assert.Equal("财政部门", UnitMethod.GetAstSysUnitByID(3).Tables[0].Rows[0]["Left01"]);
            Assert.Throws<Exception>(() => UnitMethod.GetAstSysUnitByID(99));
            Assert.Equal(3, UnitMethod.GetUnitDataRow(3).UnitLevel);
            Assert.Equal("School", UnitMethod.GetUnitName(3));
            // The role's units come from sys_roleunitrelation, which holds 4 and 5. The result is
            // sorted because its order is not checked.
            Assert.Equal(new decimal[] { 4, 5 }, Ids(UnitMethod.GetRoleJointUnitInfo("clerk", null).Tables[0]).OrderBy(i => i));
            Assert.Equal(new decimal[] { 3 }, Ids(UnitMethod.GetUnitByUType("zhang", "2", "School").Tables[0]));
            Assert.Equal(new decimal[] { 3, 4 }, Ids(UnitMethod.GetUnitByUType("zhang", "1", null).Tables[0]).OrderBy(i => i));
        }

        [Fact]
        public void FinanceUnitIsFoundUpTheTree()
        {
            // Starting from School (3), the search climbs past Education (2) and returns Finance
            // (1).
            Assert.Equal(1, UnitMethod.FindFinaUnitInfoByUnitId(3).UnitID);
            Assert.Throws<Exception>(() => UnitMethod.FindFinaUnitInfoByUnitId(99));
            int total = 0;
            // Paging arguments are passed as strings: start "0", size "10". All four units of
            // zhang's tree are counted.
            Assert.Equal(new decimal[] { 1, 2, 3, 4 }, Ids(UnitMethod.GetPMPUnit("zhang", "0", "10", ref total).Tables[0]).OrderBy(i => i));
            Assert.Equal(4, total);
            // Called for unit "2", the result is its two children, 3 and 4, and the total is 2.
            Assert.Equal(new decimal[] { 3, 4 }, Ids(UnitMethod.GetSameOrUpLevelUnitByUnitID("2", 0, 10, ref total).Tables[0]).OrderBy(i => i));
            Assert.Equal(2, total);
        }

        [Fact]
        public void RegistrationStaysBehindTheLicenceCheck()
        {
            // Two of the three cards are enabled, which gives ";2" below.
            Exec("INSERT INTO ast_cardmain (CardID, Enable) VALUES (1, 1), (2, 1), (3, 0)");
            Assert.Equal(";2", UnitMethod.GetSysRegInfo());
            // School has no registration row yet, so validation fails until it is saved.
            Assert.False(UnitMethod.ValidSysRegInfo("School"));
            Sys_RegInfo reg = new Sys_RegInfo();
            reg._Sys_RegInfo.Rows.Add("School", "reg-text");
            Assert.True(UnitMethod.SaveSysRegInfo(reg));
            Assert.True(UnitMethod.ValidSysRegInfo("School"));
            Assert.Single(UnitMethod.GetAllSysRegInfo()._Sys_RegInfo.Rows);

            int total = 0;
            Sys_Unit units = UnitMethod.GetUnitInfo(" AND UnitLevel = 3", 0, 10, ref total, false);
            Assert.Equal(2, total);
            // With the last flag false, isReg is 0 for every row.
            Assert.All(units.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(0, Convert.ToInt32(r["isReg"])));
            units = UnitMethod.GetUnitInfo(" AND UnitLevel = 3", 0, 10, ref total, true);
            // With the flag true, School shows 1 from its saved registration and Hospital shows 0.
            Assert.Equal(new[] { "Hospital:0", "School:1" }, units.Tables[0].Rows.Cast<DataRow>().Select(r => r["UnitName"] + ":" + r["isReg"]).OrderBy(s => s));

            units = UnitMethod.GetUserJointUnitInfo("zhang", "1", null, null, false, "0", "10", ref total);
            Assert.Equal(2, total);
            // The same false flag gives isReg 0 here too.
            Assert.All(units.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(0, Convert.ToInt32(r["isReg"])));
        }

        [Fact]
        public void CodeTables()
        {
            Exec("INSERT INTO sys_codetable (CodeType, Code, CodeName) VALUES ('单位类型', '1', 'Agency'), ('预算级次', '2', 'Central'), "
                + "('行政区划', '110000', 'Beijing'), ('行政区划', '120000', 'Tianjin'), ('行政区划', '310000', 'Shanghai')");
            DataSet property = UnitMethod.GetUnitProperty();
            // The result holds 8 tables. Tables codetable3 and codetable8 carry the unit-type and
            // budget-level codes seeded here.
            Assert.Equal(8, property.Tables.Count);
            Assert.Equal("Agency", property.Tables["codetable3"].Rows[0]["codename"]);
            Assert.Equal("Central", property.Tables["codetable8"].Rows[0]["codename"]);
            int total = 0;
            // Page size 1 returns one row, while the total still counts all three region codes.
            Assert.Single(UnitMethod.GetAdminUnitCode(null, 1, 1, ref total).Tables[0].Rows);
            Assert.Equal(3, total);
            // The filter "12" matches only 120000, so Tianjin is the single result.
            Assert.Equal("Tianjin", UnitMethod.GetAdminUnitCode("12", 0, 10, ref total).Tables[0].Rows[0]["codename"]);
            Assert.Equal(1, total);
        }

        [Fact]
        public void OrganCodeCheckBit()
        {
            // The expected digits follow the organisation-code rule with weights 3,7,9,10,5,8,4,2.
            // For 12345678 the sum is 201, 201 mod 11 = 3, and 11 - 3 = 8.
            Assert.Equal("8", UnitMethod.GetOrganCodeCheckBit("12345678"));
            // Letters count from A = 10, so D = 13. The weighted sum is 199, 199 mod 11 = 1, and
            // 11 - 1 = 10, which is written as X.
            Assert.Equal("X", UnitMethod.GetOrganCodeCheckBit("D2143569"));
            // Seven characters fail the length check. In the next line the '-' fails the character
            // check.
            Assert.Contains("长度", Assert.Throws<Exception>(() => UnitMethod.GetOrganCodeCheckBit("1234567")).Message);
            Assert.Contains("字符", Assert.Throws<Exception>(() => UnitMethod.GetOrganCodeCheckBit("1234567-")).Message);
        }

        [Fact]
        public void DeleteUnitUpdatesTheParentsLeafFlag()
        {
            Exec("INSERT INTO sys_dept (DeptID, DeptName, UnitID, Enable) VALUES (1, 'Office', 3, 1)");
            // An enabled department in unit 3 blocks its deletion.
            Assert.False(UnitMethod.DeleteUnit(3));
            Assert.True(UnitMethod.DeleteUnit(4));
            // Education stays a non-leaf while School still remains under it.
            Assert.Equal("0", Scalar("SELECT IsLeaf FROM sys_unit WHERE UnitID = 2"));
            Exec("UPDATE sys_dept SET Enable = 0");
            // Once the department is disabled the delete succeeds. Education then has no children
            // left and becomes a leaf.
            Assert.True(UnitMethod.DeleteUnit(3));
            Assert.Equal("1", Scalar("SELECT IsLeaf FROM sys_unit WHERE UnitID = 2"));
            // The deleted unit is kept with Enable set to 0 and is not removed.
            Assert.Equal("0", Scalar("SELECT Enable FROM sys_unit WHERE UnitID = 3"));
        }

        [Fact]
        public void UnitsAUserMayActFor()
        {
            int total = 0;
            Sys_Unit units = UnitMethod.GetUserJointUnitInfo("zhang", null, "Hosp", null, true, "0", "10", ref total);
            // The name filter "Hosp" keeps only Hospital from zhang's units.
            Assert.Equal(new decimal[] { 4 }, Ids(units.Tables[0]));
            Assert.Equal(1, total);
            UnitMethod.GetUserJointUnitInfo("zhang", null, null, null, true, "0", "10", ref total);
            // Without a filter zhang has three units: 3 directly, and 4 and 5 through clerk.
            Assert.Equal(3, total);
            string unitIDs = "";
            units = UnitMethod.GetUnitAndChildRightByUser("zhang", "2", ref unitIDs, true, "0", "10", ref total);
            // The ids are returned as a comma-ended list in no fixed order, so the check sorts
            // them first.
            Assert.Equal("3,4,", string.Join(",", unitIDs.TrimEnd(',').Split(',').OrderBy(s => s)) + ",");
            Assert.Equal(2, total);
        }

        [Fact]
        public void UnitsWithTheirAdminAccounts()
        {
            DataSet ds = UnitMethod.GetAllUnitAndAdminUser(" and a.UnitLevel = 1");
            // Units with no admin account still appear, with an empty userid. Other shows this.
            Assert.Equal(new[] { "Finance:A0000001:admin1", "Other:A0000005:" },
                ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["unitname"] + ":" + r["organcode"] + ":" + r["userid"]).OrderBy(s => s));
        }

        [Fact]
        public void VerifySettingUnitInfoNamesTheUnitsWithoutFinanceDepartment()
        {
            Exception error = Assert.Throws<Exception>(() => UnitMethod.VerifySettingUnitInfo(""));
            // Other is an enabled level-1 leaf without a finance department. The message names
            // each such unit, separated by <br>.
            Assert.Equal("错误提示信息如下:<br>第三级节点未设置财政部门有:<br>Other;<br>", error.Message);
            Exec("UPDATE sys_unit SET Enable = 0 WHERE UnitID = 5");
            // Disabling Other removes it from the check, so validation passes.
            Assert.True(UnitMethod.VerifySettingUnitInfo(""));
            Exec("UPDATE ast_unit SET Left01 = '二级单位' WHERE AstUnitID = 4");
            error = Assert.Throws<Exception>(() => UnitMethod.VerifySettingUnitInfo(""));
            // Once Hospital's Left01 changes, its parent Education is named in the
            // supervising-department list.
            Assert.Equal("错误提示信息如下:<br>第三级节点未设置主管部门有:<br>Education;<br>", error.Message);
        }
    }
}
