/*
 * Gives a one-table DataSet of units keyed by decimal UnitID, with typed UnitID and UnitLevel.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Unit : SysDataSet
    {
        public Sys_Unit() : base(new Sys_UnitDataTable())
        {
        }

        public Sys_UnitDataTable _Sys_Unit
        {
            get { return (Sys_UnitDataTable)Tables[0]; }
        }

        public class Sys_UnitDataTable : SysDataTable<Sys_UnitRow>
        {
            /// <summary>
            /// The order of this list is the order Rows.Add(values) fills. The example's ten values
            /// land as UnitID 1, FatherUnitID 0, UnitLevel 1, and null Mnemonics and OrganCode.
            /// </summary>
            public Sys_UnitDataTable() : base("Sys_Unit", "UnitID", "UnitID:decimal", "UnitName", "UnitSysCode", "FatherUnitID:decimal", "UnitLevel:decimal", "IsLeaf:decimal", "Sequence:decimal", "Mnemonics", "OrganCode", "Enable:decimal")
            {
            }
        }

        public class Sys_UnitRow : SysDataRow
        {
            internal Sys_UnitRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Key column, so it refuses DBNull once the row is added. The getter reads 0 before
            /// that.
            /// </summary>
            public decimal UnitID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Reads 0 for DBNull.
            /// </summary>
            public decimal UnitLevel
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
