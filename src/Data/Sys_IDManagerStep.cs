/*
 * Gives a one-table DataSet of steps keyed by ManagerName plus StepNo, each step with a decimal
 * StepBit.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_IDManagerStep : SysDataSet
    {
        public Sys_IDManagerStep() : base(new Sys_IDManagerStepDataTable())
        {
        }

        public Sys_IDManagerStepDataTable _Sys_IDManagerStep
        {
            get { return (Sys_IDManagerStepDataTable)Tables[0]; }
        }

        public class Sys_IDManagerStepDataTable : SysDataTable<Sys_IDManagerStepRow>
        {
            /// <summary>
            /// One ManagerName can own many steps, told apart by StepNo. A repeated pair throws on
            /// add.
            /// </summary>
            public Sys_IDManagerStepDataTable() : base("Sys_IDManagerStep", "ManagerName,StepNo", "ManagerName", "StepNo:decimal", "StepBit:decimal")
            {
            }
        }

        public class Sys_IDManagerStepRow : SysDataRow
        {
            internal Sys_IDManagerStepRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The only typed property. ManagerName and StepNo are read by column name, and an
            /// unset StepBit reads as 0.
            /// </summary>
            public decimal StepBit
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
