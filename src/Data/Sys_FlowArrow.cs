/*
 * Gives a one-table DataSet for arrows between flow nodes keyed by ArrowId, with typed access to
 * the arrow, flow and end-node ids.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowArrow : SysDataSet
    {
        public Sys_FlowArrow() : base(new Sys_FlowArrowDataTable())
        {
        }

        public Sys_FlowArrowDataTable _Sys_FlowArrow
        {
            get { return (Sys_FlowArrowDataTable)Tables[0]; }
        }

        public class Sys_FlowArrowDataTable : SysDataTable<Sys_FlowArrowRow>
        {
            /// <summary>
            /// Eight decimal columns plus BeginPos and EndPos as text. Only ArrowId is in the key,
            /// so many arrows may share a FlowId.
            /// </summary>
            public Sys_FlowArrowDataTable() : base("Sys_FlowArrow", "ArrowId", "ArrowId:decimal", "FlowId:decimal", "BeginNode:decimal", "EndNode:decimal", "BeginPos", "EndPos", "LeftPos:decimal", "TopPos:decimal", "XPos:decimal", "YPos:decimal")
            {
            }
        }

        public class Sys_FlowArrowRow : SysDataRow
        {
            internal Sys_FlowArrowRow(DataRowBuilder builder) : base(builder)
            {
            }

            public decimal ArrowId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            public decimal FlowId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// BeginNode has no property and is read by column name. EndNode reads 0 when DBNull.
            /// </summary>
            public decimal EndNode
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
