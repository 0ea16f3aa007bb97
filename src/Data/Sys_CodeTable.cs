/*
 * Gives a DataSet holding one table of code entries keyed by CodeType plus Code. The row type has
 * no typed properties, so callers read its columns by name.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_CodeTable : SysDataSet
    {
        public Sys_CodeTable() : base(new Sys_CodeTableDataTable())
        {
        }

        public Sys_CodeTableDataTable _Sys_CodeTable
        {
            get { return (Sys_CodeTableDataTable)Tables[0]; }
        }

        public class Sys_CodeTableDataTable : SysDataTable<Sys_CodeTableRow>
        {
            /// <summary>
            /// Two-column key: rows may share a CodeType as long as their Code differs. A repeated
            /// pair makes Rows.Add throw a ConstraintException.
            /// </summary>
            public Sys_CodeTableDataTable() : base("Sys_CodeTable", "CodeType,Code", "CodeType", "Code", "CodeName", "IsSys:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_CodeTableRow : SysDataRow
        {
            /// <summary>
            /// Internal, yet still reachable: the base NewRowFromBuilder builds rows through
            /// Activator with NonPublic binding flags.
            /// </summary>
            internal Sys_CodeTableRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
