/*
 * Gives a one-table DataSet of users keyed by text UserID, with typed UserID and UserName.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_User : SysDataSet
    {
        public Sys_User() : base(new Sys_UserDataTable())
        {
        }

        public Sys_UserDataTable _Sys_User
        {
            get { return (Sys_UserDataTable)Tables[0]; }
        }

        public class Sys_UserDataTable : SysDataTable<Sys_UserRow>
        {
            /// <summary>
            /// Eight columns, in the order Rows.Add(values) fills them. The example passes an
            /// EncryptByDES result for UserPsw and null for PersonID, with UnitID, PersonID and
            /// Enable decimal.
            /// </summary>
            public Sys_UserDataTable() : base("Sys_User", "UserID", "UserID", "UserName", "UserPsw", "UserCode", "Mnemonics", "UnitID:decimal", "PersonID:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_UserRow : SysDataRow
        {
            internal Sys_UserRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reads null for DBNull.
            /// </summary>
            public string UserID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Setting null stores DBNull.
            /// </summary>
            public string UserName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
