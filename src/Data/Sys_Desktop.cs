/*
 * Gives a one-table DataSet for desktop entries keyed by DeskId. Each of its five columns has a
 * typed property on the row.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Desktop : SysDataSet
    {
        public Sys_Desktop() : base(new Sys_DesktopDataTable())
        {
        }

        public Sys_DesktopDataTable _Sys_Desktop
        {
            get { return (Sys_DesktopDataTable)Tables[0]; }
        }

        public class Sys_DesktopDataTable : SysDataTable<Sys_DesktopRow>
        {
            /// <summary>
            /// DeskId and UnitId are decimal and the other three columns are text. A repeated
            /// DeskId throws on add.
            /// </summary>
            public Sys_DesktopDataTable() : base("Sys_Desktop", "DeskId", "DeskId:decimal", "UserId", "UnitId:decimal", "FuntionType", "SubSysName")
            {
            }
        }

        public class Sys_DesktopRow : SysDataRow
        {
            internal Sys_DesktopRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Get and Set take the property name as the column name, so renaming any of these
            /// properties breaks its column lookup.
            /// </summary>
            public decimal DeskId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            public string UserId
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// An unset value reads as 0.
            /// </summary>
            public decimal UnitId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// The property keeps the column's spelling "FuntionType", because the property name is
            /// the column it reads.
            /// </summary>
            public string FuntionType
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string SubSysName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
