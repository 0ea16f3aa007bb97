/*
 * Gives a one-table DataSet for function roles keyed by text RoleID, with typed RoleID and
 * Sequence.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowFunctionRole : SysDataSet
    {
        public Sys_FlowFunctionRole() : base(new Sys_FlowFunctionRoleDataTable())
        {
        }

        public Sys_FlowFunctionRoleDataTable _Sys_FlowFunctionRole
        {
            get { return (Sys_FlowFunctionRoleDataTable)Tables[0]; }
        }

        public class Sys_FlowFunctionRoleDataTable : SysDataTable<Sys_FlowFunctionRoleRow>
        {
            /// <summary>
            /// The key is text here, unlike most tables in this set. Sequence and Enable are
            /// decimal.
            /// </summary>
            public Sys_FlowFunctionRoleDataTable() : base("Sys_FlowFunctionRole", "RoleID", "RoleID", "RoleName", "Mnemonics", "Sequence:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_FlowFunctionRoleRow : SysDataRow
        {
            internal Sys_FlowFunctionRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reads null when DBNull. Because RoleID is the key, Rows.Add rejects a row whose
            /// RoleID is still null.
            /// </summary>
            public string RoleID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Sequence has no uniqueness rule, and an unset value reads as 0.
            /// </summary>
            public decimal Sequence
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
