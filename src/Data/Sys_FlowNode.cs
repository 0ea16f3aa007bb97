/*
 * Gives a one-table DataSet for flow nodes keyed by NodeId, with typed access to node and flow ids
 * only.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowNode : SysDataSet
    {
        public Sys_FlowNode() : base(new Sys_FlowNodeDataTable())
        {
        }

        public Sys_FlowNodeDataTable _Sys_FlowNode
        {
            get { return (Sys_FlowNodeDataTable)Tables[0]; }
        }

        public class Sys_FlowNodeDataTable : SysDataTable<Sys_FlowNodeRow>
        {
            /// <summary>
            /// Four decimal columns, including the node left and top points. FunctionId and
            /// FunctionRoleId are text here.
            /// </summary>
            public Sys_FlowNodeDataTable() : base("Sys_FlowNode", "NodeId", "NodeId:decimal", "FlowId:decimal", "NodeName", "NodeType", "NodeDescription", "NodeLeftPoint:decimal", "NodeTopPoint:decimal", "FunctionId", "FunctionRoleId")
            {
            }
        }

        public class Sys_FlowNodeRow : SysDataRow
        {
            internal Sys_FlowNodeRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Key column, so it refuses DBNull. The getter turns DBNull into 0 for rows not yet
            /// keyed.
            /// </summary>
            public decimal NodeId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Many nodes may share one FlowId.
            /// </summary>
            public decimal FlowId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
