// Runs a few jobs of GarveVik.Biz.SysManage against the database that db/start.sh starts:
// adds a unit, a role with rights on it and a user with that role, signs the user in and lists the unit's users.
using System;
using System.Data;
using GarveVik.Base.DbLink;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Data.SysManage;

class Program
{
    static void Main()
    {
        // Both globals are set before the first call below that reaches the database.
        DataBaseVar.GlobalDataBaseType = DataBaseType.MicrosoftSQLServer;
        // When SYSMANAGE_DB is set it replaces the fallback string.
        DataBaseVar.GlobalConnectionString = Environment.GetEnvironmentVariable("SYSMANAGE_DB")
            ?? "Server=127.0.0.1;Port=3307;Database=sysmanage;User ID=root";

        Sys_Unit unit = new Sys_Unit();
        // Values follow Sys_Unit's column order: UnitID 1, name, UnitSysCode "001", FatherUnitID
        // 0, UnitLevel 1, IsLeaf 1, Sequence 1, no Mnemonics or OrganCode, Enable 1.
        unit._Sys_Unit.Rows.Add(1, "Head office", "001", 0, 1, 1, 1, null, null, 1);
        DataBaseVar.GetGlobalDbOperator().Update(unit);

        Sys_Role role = new Sys_Role();
        // This role's UnitID is 1, so the unit above is written first.
        role._Sys_Role.Rows.Add("clerk", "Asset clerk", 1, 1);
        Console.WriteLine("AddRole clerk: " + RoleMethod.AddRole(role));
        Sys_RoleUnitRelation roleUnit = new Sys_RoleUnitRelation();
        roleUnit._Sys_RoleUnitRelation.Rows.Add("clerk", 1);
        Console.WriteLine("SaveRoleRight clerk on unit 1: " + RightMethod.SaveRoleRight(roleUnit, null, "clerk", "1"));

        Sys_User user = new Sys_User();
        // UserPsw holds the DES-encrypted text, and UserValidate below gets the same password in
        // plain.
        user._Sys_User.Rows.Add("zhang", "Zhang San", GarveVik.Base.Security.En_Decrypt.EncryptByDES("secret"), "U01", "ZS", 1, null, 1);
        Sys_RoleUserRelation userRole = new Sys_RoleUserRelation();
        userRole._Sys_RoleUserRelation.Rows.Add("clerk", "zhang");
        Console.WriteLine("AddUser zhang: " + UserMethod.AddUser(user, userRole, null));

        string roles = string.Empty, posts = string.Empty;
        bool signedIn = UserMethod.UserValidate("zhang", "secret", "1", "1", ref roles, ref posts);
        // TrimEnd only strips trailing commas from the returned role list for printing.
        Console.WriteLine("UserValidate zhang: " + signedIn + ", roles: " + roles.TrimEnd(','));

        int total = 0;
        DataSet users = UserMethod.GetUser(0, 10, ref total, "1", null, null);
        Console.WriteLine("GetUser unit 1: " + total + " user(s)");
        foreach (DataRow row in users.Tables[0].Rows)
        {
            // DataTable column lookup by name ignores case, so the mixed casing still resolves. A
            // column missing from the result throws.
            Console.WriteLine("  " + row["USERID"] + " " + row["username"] + " (" + row["unitname"] + ")");
        }
    }
}
