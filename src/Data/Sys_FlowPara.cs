/*
 * Gives a one-table DataSet for flow parameters keyed by FlowId plus ParaName, with no typed row
 * properties.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FlowPara : SysDataSet
    {
        public Sys_FlowPara() : base(new Sys_FlowParaDataTable())
        {
        }

        public Sys_FlowParaDataTable _Sys_FlowPara
        {
            get { return (Sys_FlowParaDataTable)Tables[0]; }
        }

        public class Sys_FlowParaDataTable : SysDataTable<Sys_FlowParaRow>
        {
            /// <summary>
            /// The same ParaName may appear once per flow. A repeated FlowId and ParaName pair
            /// throws on add.
            /// </summary>
            public Sys_FlowParaDataTable() : base("Sys_FlowPara", "FlowId,ParaName", "FlowId:decimal", "ParaName", "ParaType")
            {
            }
        }

        public class Sys_FlowParaRow : SysDataRow
        {
            internal Sys_FlowParaRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
