/*
 * Gives a one-table DataSet for posts keyed by decimal PostID, with typed access to post,
 * function, priority and FinUnitID.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowFunctionRole_New : SysDataSet
    {
        public Sys_FlowFunctionRole_New() : base(new Sys_FlowFunctionRole_NewDataTable())
        {
        }

        public Sys_FlowFunctionRole_NewDataTable _Sys_FlowFunctionRole_New
        {
            get { return (Sys_FlowFunctionRole_NewDataTable)Tables[0]; }
        }

        public class Sys_FlowFunctionRole_NewDataTable : SysDataTable<Sys_FlowFunctionRole_NewRow>
        {
            /// <summary>
            /// PostID, PriorityLevel, FinUnitID, Status and Enable are decimal, while PostName and
            /// FunctionId are text.
            /// </summary>
            public Sys_FlowFunctionRole_NewDataTable() : base("Sys_FlowFunctionRole_New", "PostID", "PostID:decimal", "PostName", "FunctionId", "PriorityLevel:decimal", "FinUnitID:decimal", "Status:decimal", "Enable:decimal")
            {
            }
        }

        public class Sys_FlowFunctionRole_NewRow : SysDataRow
        {
            internal Sys_FlowFunctionRole_NewRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Key column: it refuses DBNull, so a row needs a PostID before Rows.Add accepts it.
            /// </summary>
            public decimal PostID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            public string FunctionId
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// DBNull reads as 0, the same as an explicit zero priority.
            /// </summary>
            public decimal PriorityLevel
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Same as PriorityLevel: a missing FinUnitID reads as 0.
            /// </summary>
            public decimal FinUnitID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }
        }
    }
}
