/*
 * A typed data set with one table, Sys_UserExtInfo, whose row class declares typed string
 * properties for UserID and DogInfo. Both properties pass their reads and writes to the base row's
 * Get and Set.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_UserExtInfo : SysDataSet
    {
        public Sys_UserExtInfo() : base(new Sys_UserExtInfoDataTable())
        {
        }

        public Sys_UserExtInfoDataTable _Sys_UserExtInfo
        {
            // This cast works only while the table handed to the base constructor is the first one
            // in Tables. If another table ever came first, the getter would throw
            // InvalidCastException.
            get { return (Sys_UserExtInfoDataTable)Tables[0]; }
        }

        public class Sys_UserExtInfoDataTable : SysDataTable<Sys_UserExtInfoRow>
        {
            /// <summary>
            /// Of the names passed to the base here, only UserID and DogInfo get typed properties
            /// on the row below; LoginUnitID and Left01 have none.
            /// </summary>
            public Sys_UserExtInfoDataTable() : base("Sys_UserExtInfo", "UserID", "UserID", "LoginUnitID:decimal", "Left01", "DogInfo")
            {
            }
        }

        public class Sys_UserExtInfoRow : SysDataRow
        {
            internal Sys_UserExtInfoRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string UserID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string DogInfo
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
