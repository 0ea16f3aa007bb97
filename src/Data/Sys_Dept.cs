/*
 * Gives a one-table DataSet for department rows keyed by DeptID, with typed access to two of its
 * ten columns.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Dept : SysDataSet
    {
        public Sys_Dept() : base(new Sys_DeptDataTable())
        {
        }

        public Sys_DeptDataTable _Sys_Dept
        {
            get { return (Sys_DeptDataTable)Tables[0]; }
        }

        public class Sys_DeptDataTable : SysDataTable<Sys_DeptRow>
        {
            /// <summary>
            /// Seven columns are decimal and DeptName, DeptUserCode and DeptSysCode are text. The
            /// DeptID key column rejects DBNull, so it must be set before a row is added.
            /// </summary>
            public Sys_DeptDataTable() : base("Sys_Dept", "DeptID", "DeptID:decimal", "DeptName", "DeptUserCode", "DeptSysCode", "UnitID:decimal", "FatherDeptID:decimal", "DeptLevel:decimal", "IsLeaf:decimal", "Sequence:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_DeptRow : SysDataRow
        {
            internal Sys_DeptRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A DBNull unit reads as 0, so an unset unit cannot be told apart from unit 0.
            /// </summary>
            public decimal UnitID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Reads null for DBNull, and writing null stores DBNull.
            /// </summary>
            public string DeptSysCode
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
