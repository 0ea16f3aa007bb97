using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Flow : SysDataSet
    {
        public Sys_Flow() : base(new Sys_FlowDataTable())
        {
        }

        public Sys_FlowDataTable _Sys_Flow
        {
            get { return (Sys_FlowDataTable)Tables[0]; }
        }

        public class Sys_FlowDataTable : SysDataTable<Sys_FlowRow>
        {
            /// <summary>
            /// Single key FlowId. FlowUnitRange and IsUsed are decimal, and FlowName, FlowSubSys
            /// and FlowHtml are text.
            /// </summary>
            public Sys_FlowDataTable() : base("Sys_Flow", "FlowId", "FlowId:decimal", "FlowName", "FlowUnitRange:decimal", "FlowSubSys", "FlowHtml", "IsUsed:decimal")
            {
            }
        }

        public class Sys_FlowRow : SysDataRow
        {
            internal Sys_FlowRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The only typed property. Other columns are read by name, and a DBNull id reads as 0.
            /// </summary>
            public decimal FlowId
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
