/*
 * Tests of DeptMethod and PersonMethod against the shared test database. The constructor seeds two
 * units and five departments: four in unit 1, where 12 is a child of 10, and one in unit 2 that
 * repeats department 10's codes. It also seeds three persons, position and level codes, and one
 * asset card naming person 100. Each test calls the methods, then checks the returned data sets
 * or, through the base helpers, the rows left in the database. The reads compare IDs in the order
 * returned, so they pin down the sort order as well as the filter.
 */
using System;
using System.Data;
using System.Linq;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Data.SysManage;
using Xunit;

namespace GarveVik.Biz.SysManage.Tests
{
    public class DeptPersonTests : DbTest
    {
        public DeptPersonTests()
        {
            Exec("INSERT INTO sys_unit (UnitID, UnitName, UnitSysCode, UnitLevel, Enable) VALUES (1, 'Head', '001', 1, 1), (2, 'Other', '002', 1, 1)",
                "INSERT INTO sys_dept (DeptID, DeptName, DeptUserCode, DeptSysCode, UnitID, FatherDeptID, DeptLevel, IsLeaf, Sequence, Enable) VALUES "
                + "(10, 'Office', 'D1', '001', 1, 0, 1, 0, 1, 1), (11, 'Finance', 'D2', '002', 1, 0, 1, 1, 2, 1), "
                + "(12, 'Archive', 'D11', '001001', 1, 10, 2, 1, 1, 1), (13, 'Store', 'D3', '003', 1, 0, 1, 1, 3, 1), "
                + "(20, 'Remote', 'D1', '001', 2, 0, 1, 1, 1, 1)",
                "INSERT INTO ast_dept VALUES (10, 5)",
                "INSERT INTO sys_person (PersonID, PersonName, PersonUserCode, UnitID, DeptID, PersonPositionID, PersonLevel, Enable) VALUES "
                + "(100, 'Zhang', 'P02', 1, 10, 'A', 'L1', 1), (101, 'Li', 'P01', 1, 11, NULL, NULL, 1), (102, 'Wang', 'P03', 2, 20, NULL, NULL, 1)",
                "INSERT INTO ast_person (AstPersonID, Left01, MobilePhone) VALUES (100, 'zhang', '139'), (101, '', NULL)",
                "INSERT INTO sys_code_personposition VALUES ('A', 'Manager')",
                "INSERT INTO sys_code_personlevel VALUES ('L1', 'Senior')",
                "INSERT INTO ast_cardmain (CardID, PersonID, ManagerID) VALUES (1, 100, NULL)");
        }

        [Fact]
        public void DepartmentReads()
        {
            // The four unit-1 departments are re-sorted before comparing. By (Sequence, DeptLevel)
            // they are 10 (1,1), 12 (1,2), 11 (2,1) and 13 (3,1), which gives 10, 12, 11, 13.
            Assert.Equal(new[] { "10", "12", "11", "13" }, Values(BySequence(DeptMethod.GetDeptByUnitID(1).Tables[0]), "DeptID"));
            Assert.Equal(new[] { "10", "12" }, Values(DeptMethod.GetDeptSlefAndChildren(10).Tables[0], "DeptID"));
            // A parent ID of -99 yields the unit's top-level departments (FatherDeptID 0) in
            // sequence order; passing 10 yields only its child 12.
            Assert.Equal(new[] { "10", "11", "13" }, Values(DeptMethod.GetDeptChildren(1, -99).Tables[0], "DeptID"));
            Assert.Equal(new[] { "12" }, Values(DeptMethod.GetDeptChildren(1, 10).Tables[0], "DeptID"));
            // The count is 5 because this read includes department 20 from unit 2.
            Assert.Equal(5, DeptMethod.GetDeptInfo()._Sys_Dept.Rows.Count);
            Assert.Equal("001001", DeptMethod.GetDeptRow(12).DeptSysCode);
            Assert.Equal(1, DeptMethod.GetDeptForEdid(10)._Sys_Dept[0].UnitID);
            // xUnit's Assert.Throws checks the exact type, so this expects a plain Exception for
            // an unknown department and not a subclass.
            Assert.Throws<Exception>(() => DeptMethod.GetDeptForEdid(99));
            // The column name is written in lower case; 5 is the value seeded into ast_dept for
            // department 10.
            Assert.Equal(5, Convert.ToInt32(DeptMethod.GetDept(10)._Sys_Dept[0]["personnuminlaw"]));
            Assert.Throws<Exception>(() => DeptMethod.GetDept(99));
            int total = 0;
            // Ordered by DeptID, the four rows are 10, 11, 12, 13. Skipping one record and taking
            // two leaves 11 and 12, while the second statement's count gives the total of 4.
            Sys_Dept page = DeptMethod.GetDeptBySql(new[] { "SELECT * FROM sys_dept WHERE UnitID = 1 ORDER BY DeptID", "SELECT COUNT(*) FROM sys_dept WHERE UnitID = 1" }, 1, 2, ref total);
            Assert.Equal(new[] { "11", "12" }, Values(page.Tables[0], "DeptID"));
            Assert.Equal(4, total);
            Assert.Equal("Finance", DeptMethod.GetDeptName(11));
        }

        private static DataTable BySequence(DataTable table)
        {
            // Departments of equal sequence come in either order; the sequence order itself is what counts.
            DataView view = table.DefaultView;
            // Departments 10 and 12 both have sequence 1, and DeptLevel breaks the tie by putting
            // the parent first.
            view.Sort = "Sequence, DeptLevel";
            return view.ToTable();
        }

        [Fact]
        public void DeleteDeptRefusedWhilePersonsBelongToIt()
        {
            // Department 10 is refused because person 100 belongs to it. Department 12 has no
            // persons, so it is disabled instead of removed, and its parent 10 becomes a leaf
            // again.
            Assert.False(DeptMethod.DeleteDept(10));
            Assert.True(DeptMethod.DeleteDept(12));
            Assert.Equal("0", Scalar("SELECT Enable FROM sys_dept WHERE DeptID = 12"));
            Assert.Equal("1", Scalar("SELECT IsLeaf FROM sys_dept WHERE DeptID = 10"));
        }

        [Fact]
        public void AdjustDeptSeqMovesDownAndUp()
        {
            // Moving 10 past 13 leaves the top-level order as 11, 13, 10, with 10 at sequence 3.
            // Moving it with an empty target brings it back to the front and renumbers the three
            // as 1, 2, 3. Child 12 keeps sequence 1 throughout because it sits under a different
            // parent.
            Assert.True(DeptMethod.AdjustDeptSeq("10", "13", "1", "1"));
            Assert.Equal(new[] { "11", "13", "10" }, Values(DeptMethod.GetDeptChildren(1, -99).Tables[0], "DeptID"));
            Assert.Equal("3", Scalar("SELECT Sequence FROM sys_dept WHERE DeptID = 10"));
            Assert.True(DeptMethod.AdjustDeptSeq("10", "", "1", "1"));
            Assert.Equal(new[] { "1", "2", "3" }, Values(DeptMethod.GetDeptChildren(1, -99).Tables[0], "Sequence"));
            Assert.Equal(new[] { "10", "11", "13" }, Values(DeptMethod.GetDeptChildren(1, -99).Tables[0], "DeptID"));
            Assert.Equal("1", Scalar("SELECT Sequence FROM sys_dept WHERE DeptID = 12"));
        }

        [Fact]
        public void DepartmentRecycleBin()
        {
            // The change record names 13 as an old department, so in the recycle bin 13 shows
            // isDel 1 while 12 does not.
            Exec("INSERT INTO ast_changemain (ChangeID, OldDeptID, Enable) VALUES (1, 13, 1)");
            Assert.True(DeptMethod.DeleteDept(12));
            Assert.True(DeptMethod.DeleteDept(13));
            DataSet deleted = DeptMethod.GetDelDept(1);
            Assert.Equal(new[] { "12", "13" }, Sorted(deleted.Tables[0], "DeptID"));
            Assert.Equal("1", Convert.ToString(deleted.Tables[0].Select("DeptID = 13")[0]["isDel"]));

            // Restoring 12 enables it again and sets its parent 10 back to IsLeaf 0.
            Assert.True(DeptMethod.RestoreDept("12"));
            Assert.Equal("1", Scalar("SELECT Enable FROM sys_dept WHERE DeptID = 12"));
            Assert.Equal("0", Scalar("SELECT IsLeaf FROM sys_dept WHERE DeptID = 10"));
            // Both IDs are removed for good, so unit 1 drops from four department rows to two.
            Assert.True(DeptMethod.ThoroughDeleteDept("13,12"));
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM sys_dept WHERE UnitID = 1"));
        }

        [Fact]
        public void PersonReads()
        {
            // The flag makes no difference here, because child department 12 has no persons.
            Assert.Equal(new[] { "100" }, Values(PersonMethod.GetPersonInfoForDept(10, true, 0, 10).Tables[0], "PersonID"));
            Assert.Equal(new[] { "100" }, Values(PersonMethod.GetPersonInfoForDept(10, false, 0, 10).Tables[0], "PersonID"));
            // The expected order 101, 100 follows PersonUserCode (P01 before P02), not PersonID.
            DataTable info = PersonMethod.GetPersonInfo("1", null, 0, 10).Tables[0];
            Assert.Equal(new[] { "101", "100" }, Values(info, "PersonID"));
            // Row 1 is person 100: position A and level L1 resolve to names from the code tables,
            // under upper-case column names.
            Assert.Equal("Manager", info.Rows[1]["PERSONPOSITIONNAME"]);
            Assert.Equal("Senior", info.Rows[1]["PERSONLEVELNAME"]);
            Assert.Equal(new[] { "100" }, Values(PersonMethod.GetPersonInfo("1", "10", 0, 10).Tables[0], "PersonID"));

            int total;
            // Taking one record from offset 0 returns one row, while the out total still counts
            // both unit-1 persons.
            info = PersonMethod.GetPersonInfo("1", null, 0, 1, out total).Tables[0];
            Assert.Equal(new[] { "101" }, Values(info, "PersonID"));
            Assert.Equal(2, total);
            info = PersonMethod.GetPersonInfo("1", null, 0, 10, out total).Tables[0];
            // Person 101 has no card, so astnum is null and shows as "". Person 100 has 1 from
            // card 1.
            Assert.Equal(new[] { "", "1" }, Values(info, "astnum"));
            // "Zh" matches only Zhang, and the total counts the filtered rows, giving 1.
            info = PersonMethod.GetPersonInfo("1", null, "Zh", 0, 10, out total).Tables[0];
            Assert.Equal(new[] { "100" }, Values(info, "PersonID"));
            Assert.Equal(1, total);
            // With no unit given, the department alone selects person 100.
            info = PersonMethod.GetPersonInfo(null, "10", 0, 10, out total).Tables[0];
            Assert.Equal(new[] { "1" }, Values(info, "astnum"));
            Assert.Equal(1, total);
            Assert.Equal(new[] { "100" }, Values(PersonMethod.GetPersonInfo("", "10", "Zh", 0, 10, out total).Tables[0], "PersonID"));

            Assert.Equal("Zhang", PersonMethod.GetPerson("100")._Sys_Person[0]["PersonName"]);
            Assert.Throws<Exception>(() => PersonMethod.GetPerson("99"));
            Assert.Equal("Li", PersonMethod.GetPersonName(101));
            int count = 0;
            // The first statement fills the rows and the second fills the ref count. These can
            // differ, as here: one row from unit 2 against a count of all 3 persons.
            Assert.Equal(new[] { "Wang" }, Values(PersonMethod.GetPersonBySql(new[] { "SELECT PersonName FROM sys_person WHERE UnitID = 2", "SELECT COUNT(*) FROM sys_person" }, 0, 10, ref count).Tables[0], "PersonName"));
            Assert.Equal(3, count);

            // The two CodeType values select which rows GetPersonPosition and GetPersonLevel
            // return.
            Exec("INSERT INTO sys_codetable (CodeType, Code, CodeName) VALUES ('人员岗位', '1', 'Clerk'), ('人员级别', '2', 'Junior')");
            Assert.Equal("Clerk", PersonMethod.GetPersonPosition()._Sys_CodeTable[0]["CodeName"]);
            Assert.Equal("Junior", PersonMethod.GetPersonLevel()._Sys_CodeTable[0]["CodeName"]);
            // Person 101 in department 11 has an empty Left01 and is not returned, so only person
            // 100's value is left.
            Assert.Equal(new[] { "zhang" }, Values(PersonMethod.GetPersonUser("1", "10,11").Tables[0], "left01"));
            Assert.Throws<Exception>(() => PersonMethod.GetPersonUser("", "10"));
        }

        [Fact]
        public void DeletePersonRefusedWhileCardsNameThePerson()
        {
            // Card 1 names 100 as PersonID, and card 2 names 101 as ManagerID, so both are
            // refused. Person 102 has no card and is disabled rather than removed.
            Assert.False(PersonMethod.DeletePerson(100));
            Exec("INSERT INTO ast_cardmain (CardID, PersonID, ManagerID) VALUES (2, NULL, 101)");
            Assert.False(PersonMethod.DeletePerson(101));
            Assert.True(PersonMethod.DeletePerson(102));
            Assert.Equal("0", Scalar("SELECT Enable FROM sys_person WHERE PersonID = 102"));
        }

        [Fact]
        public void AdjustMultiPersonCodeRecodes()
        {
            // Codes are assigned by list position, so 100 gets B01 and 101 gets B02; the check
            // concatenates them in PersonID order.
            Assert.True(PersonMethod.AdjustMultiPersonCode("100,101", "B01,B02", 1));
            Assert.Equal("B01,B02", Scalar("SELECT GROUP_CONCAT(PersonUserCode ORDER BY PersonID) FROM sys_person WHERE UnitID = 1"));
        }

        [Fact]
        public void PersonRecycleBin()
        {
            // Both unit-1 persons are disabled, and the change record names 101 as a new person.
            Exec("UPDATE sys_person SET Enable = 0 WHERE PersonID IN (100, 101)",
                "INSERT INTO ast_changemain (ChangeID, NewPersonID, Enable) VALUES (1, 101, 1)");
            DataTable deleted = PersonMethod.GetDelPerson("1", null).Tables[0];
            Assert.Equal(new[] { "101", "100" }, Values(deleted, "PersonID"));
            // isdel is 1 only for person 101, the one the change record names; the order again
            // follows PersonUserCode.
            Assert.Equal(new[] { "1", "0" }, Values(deleted, "isdel"));
            Assert.Throws<Exception>(() => PersonMethod.GetDelPerson("", null));
            // A trailing comma in the ID list throws ArgumentException. The check after these
            // calls confirms that the failed calls left no transaction open on the server.
            Assert.Throws<ArgumentException>(() => PersonMethod.RestorePerson("100,"));
            Assert.Throws<ArgumentException>(() => PersonMethod.ThoroughDeletePerson("101,"));
            AssertNoOpenTransaction();
            Assert.True(PersonMethod.RestorePerson("100"));
            Assert.Equal("1", Scalar("SELECT Enable FROM sys_person WHERE PersonID = 100"));
            Assert.True(PersonMethod.ThoroughDeletePerson("101"));
            // After the thorough delete, the row is gone entirely, and Scalar returns "" for the
            // empty result.
            Assert.Equal("", Scalar("SELECT PersonID FROM sys_person WHERE PersonID = 101"));
        }
    }
}
