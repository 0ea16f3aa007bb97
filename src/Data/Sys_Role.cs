/*
 * Gives a one-table DataSet of roles keyed by text RoleID.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Role : SysDataSet
    {
        public Sys_Role() : base(new Sys_RoleDataTable())
        {
        }

        public Sys_RoleDataTable _Sys_Role
        {
            get { return (Sys_RoleDataTable)Tables[0]; }
        }

        public class Sys_RoleDataTable : SysDataTable<Sys_RoleRow>
        {
            /// <summary>
            /// Column order RoleID, RoleName, UnitID, Enable is the order Rows.Add(values) fills.
            /// The example program adds "clerk", its name, 1 and 1 in that order.
            /// </summary>
            public Sys_RoleDataTable() : base("Sys_Role", "RoleID", "RoleID", "RoleName", "UnitID:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_RoleRow : SysDataRow
        {
            internal Sys_RoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reads null for DBNull.
            /// </summary>
            public string RoleID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
