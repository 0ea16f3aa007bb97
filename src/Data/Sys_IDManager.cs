/*
 * Gives a one-table DataSet of named entries keyed by ManagerName, each with a decimal
 * ManagerStep.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_IDManager : SysDataSet
    {
        public Sys_IDManager() : base(new Sys_IDManagerDataTable())
        {
        }

        public Sys_IDManagerDataTable _Sys_IDManager
        {
            get { return (Sys_IDManagerDataTable)Tables[0]; }
        }

        public class Sys_IDManagerDataTable : SysDataTable<Sys_IDManagerRow>
        {
            /// <summary>
            /// ManagerName is text and unique. Under the default case-insensitive table, names
            /// differing only in case collide.
            /// </summary>
            public Sys_IDManagerDataTable() : base("Sys_IDManager", "ManagerName", "ManagerName", "ManagerStep:decimal")
            {
            }
        }

        public class Sys_IDManagerRow : SysDataRow
        {
            internal Sys_IDManagerRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A DBNull step reads as 0.
            /// </summary>
            public decimal ManagerStep
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
