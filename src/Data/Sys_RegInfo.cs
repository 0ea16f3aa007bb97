/*
 * Gives a one-table DataSet of two text columns keyed by UintName, with no typed row properties.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_RegInfo : SysDataSet
    {
        public Sys_RegInfo() : base(new Sys_RegInfoDataTable())
        {
        }

        public Sys_RegInfoDataTable _Sys_RegInfo
        {
            get { return (Sys_RegInfoDataTable)Tables[0]; }
        }

        public class Sys_RegInfoDataTable : SysDataTable<Sys_RegInfoRow>
        {
            /// <summary>
            /// The key column keeps the spelling "UintName". Callers must index it by that exact
            /// name.
            /// </summary>
            public Sys_RegInfoDataTable() : base("Sys_RegInfo", "UintName", "UintName", "RegInfo")
            {
            }
        }

        public class Sys_RegInfoRow : SysDataRow
        {
            internal Sys_RegInfoRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
