/*
 * Checks the shared system services against rows each test inserts through Exec. The services
 * covered are code and id generation in IdCodeManager, operation logging and parameter storage in
 * SysShared, saving desktop icons and asset parameters as sets, and the registered-unit count.
 * Each test seeds tables, calls a service, then checks its return value or reads the table back
 * with Scalar. A save run under FailingInserts for a table gives a non-null result, and the reads
 * after it show that the rows from the earlier successful save are still there.
 */
using System;
using System.Linq;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Biz.SysManage.SysMethod;
using GarveVik.Data.SysManage;
using Xunit;

namespace GarveVik.Biz.SysManage.Tests
{
    public class SystemServiceTests : DbTest
    {
        [Fact]
        public void SysCodeIsTheNextCodeUnderTheParent()
        {
            // Code widths come from sys_idmanagerstep: a level-1 code has 3 characters and level 2
            // adds 2 more. Under 001 the existing children are 00101 and 00102, and under 002 the
            // only child is 00201.
            Exec("INSERT INTO sys_idmanager VALUES ('sys_unit', 2)",
                "INSERT INTO sys_idmanagerstep VALUES ('sys_unit', 1, 3), ('sys_unit', 2, 2)",
                "INSERT INTO sys_unit (UnitID, UnitSysCode) VALUES (1, '001'), (2, '00101'), (3, '00102'), (4, '002'), (5, '00201')");
            // The next code is the highest existing child plus one: 00102 gives 00103. The
            // mixed-case table name still finds the rows seeded in sys_unit.
            Assert.Equal("00103", IdCodeManager.GetSysCode("Sys_Unit", "UnitSysCode", "001", 2, null));
            // The last argument is a SQL condition added to the search. Only 00201 is found, so
            // the result is 00202.
            Assert.Equal("00202", IdCodeManager.GetSysCode("Sys_Unit", "UnitSysCode", "002", 2, "UnitID <> 4"));
            // A parent with no children starts its suffix at 01, which gives 00301.
            Assert.Equal("00301", IdCodeManager.GetSysCode("Sys_Unit", "UnitSysCode", "003", 2, null));
            // With an empty parent at level 1, the roots 001 and 002 make the next code 003.
            Assert.Equal("003", IdCodeManager.GetSysCode("Sys_Unit", "UnitSysCode", "", 1, null));
            Assert.Equal(2, IdCodeManager.GetSysCodeStep("Sys_Unit", 2));
            // Sys_Dept has no sys_idmanager row, so the call throws and generates no code.
            Assert.Contains("尚未设置", Assert.Throws<Exception>(() => IdCodeManager.GetSysCode("Sys_Dept", "DeptSysCode", "", 1, null)).Message);
            // Only levels 1 and 2 have a step row, so asking for level 3 throws.
            Assert.Throws<Exception>(() => IdCodeManager.GetSysCodeStep("Sys_Unit", 3));

            Exec("UPDATE sys_unit SET UnitSysCode = '00199' WHERE UnitID = 3");
            // The child 00199 uses the largest two-character suffix, so no next code under 001
            // fits and the call throws.
            Assert.Contains("使用完毕", Assert.Throws<Exception>(() => IdCodeManager.GetSysCode("Sys_Unit", "UnitSysCode", "001", 2, null)).Message);
        }

        [Fact]
        public void SequencesCountUp()
        {
            // A sequence with no earlier use starts at 1 and goes up by one per call.
            Assert.Equal(1, IdCodeManager.GetId("Sys_Test", "ID"));
            Assert.Equal(2, IdCodeManager.GetId("Sys_Test", "ID"));
            // With a count, the call reserves that many values and returns the last one: 2 + 5 =
            // 7.
            Assert.Equal(7, IdCodeManager.GetId("Sys_Test", "ID", 5));
            // Sequences are kept per table. Sys_Other starts fresh, reserves 1 to 3 and returns 3.
            Assert.Equal(3, IdCodeManager.GetId("Sys_Other", "ID", 3));
            // Temp table names come from their own counter, giving Temp_1 and then Temp_2.
            Assert.Equal("Temp_1", IdCodeManager.GetTempTable());
            Assert.Equal("Temp_2", IdCodeManager.GetTempTable());
        }

        [Fact]
        public void WriteSysLogRecordsTheOperation()
        {
            Sys_User user = new Sys_User();
            // The row's first two values are the user id and the user name, and the log copies
            // both.
            user._Sys_User.Rows.Add("zhang", "Zhang San");
            Assert.True(SysShared.WriteSysLog("系统管理", user._Sys_User[0], "deleted unit 3"));
            Assert.True(SysShared.WriteSysLog("系统管理", user._Sys_User[0], "deleted unit 4"));
            // Log ids are given out as 1 and 2 in call order. Each row holds the user id and name
            // from the passed row, plus the operation text.
            Assert.Equal("1:zhang:Zhang San:deleted unit 3,2:zhang:Zhang San:deleted unit 4",
                Scalar("SELECT GROUP_CONCAT(CONCAT_WS(':', ID, UserID, UserName, OperateItem) ORDER BY ID) FROM sys_logs"));
            // The machine column is filled from the local machine name. The check ignores case.
            Assert.Equal(Environment.MachineName, Scalar("SELECT UserMachine FROM sys_logs WHERE ID = 1"), ignoreCase: true);
        }

        [Fact]
        public void SysParaIsWrittenTwiceAndReadBack()
        {
            Assert.True(SysShared.WriteSysPara("资产管理", "Year", "2025"));
            Assert.True(SysShared.WriteSysPara("资产管理", "Year", "2026"));
            // Writing the same module and name twice keeps only the second value.
            Assert.Equal("2026", SysShared.ReadSysPara("资产管理", "Year"));
            // The quote in O'Neil must not break the write. The overload with a unit keeps a value
            // for each unit.
            Assert.True(SysShared.WriteSysPara("资产管理", "Year", 5, "O'Neil"));
            Assert.True(SysShared.WriteSysPara("资产管理", "Year", 5, "2024"));
            Assert.Equal("2024", SysShared.ReadSysPara("资产管理", "Year", 5));
            // The unit-5 value is stored apart from, and does not replace, the value written
            // without a unit.
            Assert.Equal("2026", SysShared.ReadSysPara("资产管理", "Year"));
            // A name that was never written reads back as an empty string.
            Assert.Equal("", SysShared.ReadSysPara("资产管理", "Missing"));
            Assert.True(SysShared.WriteSysPara("系统管理", @"Dir\Scan", 8, "off"));
            Assert.True(SysShared.WriteSysPara("系统管理", @"Dir\Scan", 8, "on"));
            // A backslash in the name round-trips like any other character.
            Assert.Equal("on", SysShared.ReadSysPara("系统管理", @"Dir\Scan", 8));
        }

        /// <summary>
        /// Builds one desktop row per type, with placeholder ids -1, -2 and so on. The columns are
        /// id, user, unit, type and module.
        /// </summary>
        private static Sys_Desktop Icons(string user, decimal unit, params string[] types)
        {
            Sys_Desktop ds = new Sys_Desktop();
            for (int i = 0; i < types.Length; i++) ds._Sys_Desktop.Rows.Add(-1 - i, user, unit, types[i], "资产管理");
            return ds;
        }

        [Fact]
        public void DesktopIconsAreReplacedReadAndDeleted()
        {
            Sys_Desktop first = Icons("zhang", 1, "menu", "menu");
            Assert.True(DeskTopMethod.SaveDeskTop(first));
            // The save writes allocated ids 1 and 2 back into the passed set in place of the
            // negative placeholders.
            Assert.Equal(new decimal[] { 1, 2 }, first._Sys_Desktop.Select(r => r.DeskId));
            // Saving zhang's icons for unit 1 again replaces zhang's set, and the new icon gets id
            // 3. The save for li then gets id 4.
            Assert.True(DeskTopMethod.SaveDeskTop(Icons("zhang", 1, "menu")));
            Assert.True(DeskTopMethod.SaveDeskTop(Icons("li", 1, "menu")));
            Assert.NotNull(FailingInserts("sys_desktop", () => DeskTopMethod.SaveDeskTop(Icons("zhang", 1, "menu"))));
            // After the failed save, zhang still has only the icon with id 3.
            Assert.Equal(new decimal[] { 3 }, DeskTopMethod.GetDeskTop("zhang", "1", "menu", "资产管理")._Sys_Desktop.Select(r => r.DeskId));
            // Null filters are skipped, so unit "1" alone returns the rows of both zhang and li.
            Assert.Equal(2, DeskTopMethod.GetDeskTop(null, "1", null, null)._Sys_Desktop.Rows.Count);
            Assert.True(DeskTopMethod.DelDeskTop("zhang", null, null, null));
            // Deleting by user alone removes only zhang's rows, so li's row is all that is left.
            Assert.Equal(new[] { "li" }, DeskTopMethod.GetDeskTop(null, null, null, null)._Sys_Desktop.Select(r => r.UserId));
        }

        private static Sys_ParaSetting AssetParas(decimal unit, params string[] namesValues)
        {
            Sys_ParaSetting ds = new Sys_ParaSetting();
            // The arguments are read in pairs, name then value, for the asset module and the given
            // unit.
            for (int i = 0; i < namesValues.Length; i += 2) ds._Sys_ParaSetting.Rows.Add("资产管理", namesValues[i], unit, namesValues[i + 1]);
            return ds;
        }

        [Fact]
        public void AssetParametersAreSavedAsAWholeSet()
        {
            // The seed has one asset row for unit 5, one for unit 6, and a row in the other module
            // for unit 5.
            Exec("INSERT INTO sys_parasetting VALUES ('资产管理', 'Old', 5, 'x'), ('资产管理', 'Other', 6, 'y'), ('系统管理', 'Kept', 5, 'z')");
            // Saving replaces the whole asset set for unit 5, so 'Old' is gone afterwards.
            Assert.True(ParaSettingMethod.SavePara(AssetParas(5, "资产配置", "1", "资产处置", "0")));
            Assert.NotNull(FailingInserts("sys_parasetting", () => ParaSettingMethod.SavePara(AssetParas(5, "资产配置", "0"))));
            // Only the two saved asset rows come back. The other-module row for unit 5 is not
            // listed.
            Assert.Equal(new[] { "资产处置=0", "资产配置=1" },
                ParaSettingMethod.SeachPara("5")._Sys_ParaSetting.Select(r => r.ParaName + "=" + r.ParaValue).OrderBy(s => s));
            // Saving an empty set returns false.
            Assert.False(ParaSettingMethod.SavePara(new Sys_ParaSetting()));
            // The name and value in the passed row play no part. Every asset row for unit 5 is
            // deleted.
            Assert.True(ParaSettingMethod.DelPara(AssetParas(5, "any", "")));
            Assert.Empty(ParaSettingMethod.SeachPara("5")._Sys_ParaSetting.Rows);
            // The rows left are the unit-6 asset row and the other-module row.
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM sys_parasetting"));
        }

        [Fact]
        public void RegisteredUnitCountIsZeroWhileTheLicenceRefuses()
        {
            // The registration text is stored encrypted with the same DES helper the services use.
            // Even so, the expected count stays 0.
            Exec("INSERT INTO sys_reginfo VALUES ('School', '" + GarveVik.Base.Security.En_Decrypt.EncryptByDES("School$$$$25") + "')");
            Assert.Equal(0, GarveVikSoftReg.GetSysSoftRegedUnitNum());
        }
    }
}
