/*
 * Gives a one-table DataSet for flow conditions keyed by ConditionId, with typed access to the
 * condition and flow ids.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowCondition : SysDataSet
    {
        public Sys_FlowCondition() : base(new Sys_FlowConditionDataTable())
        {
        }

        public Sys_FlowConditionDataTable _Sys_FlowCondition
        {
            get { return (Sys_FlowConditionDataTable)Tables[0]; }
        }

        public class Sys_FlowConditionDataTable : SysDataTable<Sys_FlowConditionRow>
        {
            /// <summary>
            /// ConditionId, FlowId and ArrowId are decimal. Connection, brackets, Operator and
            /// ConditionValue are stored as plain text.
            /// </summary>
            public Sys_FlowConditionDataTable() : base("Sys_FlowCondition", "ConditionId", "ConditionId:decimal", "FlowId:decimal", "ArrowId:decimal", "ParaName", "Connection", "LeftBracket", "Operator", "ConditionValue", "RightBracket")
            {
            }
        }

        public class Sys_FlowConditionRow : SysDataRow
        {
            internal Sys_FlowConditionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public decimal ConditionId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Not part of the key, so several conditions can carry the same flow. DBNull reads as
            /// 0.
            /// </summary>
            public decimal FlowId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
