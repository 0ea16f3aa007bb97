/*
 * Gives a one-table DataSet tying roles to units, keyed by the pair.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_RoleUnitRelation : SysDataSet
    {
        public Sys_RoleUnitRelation() : base(new Sys_RoleUnitRelationDataTable())
        {
        }

        public Sys_RoleUnitRelationDataTable _Sys_RoleUnitRelation
        {
            get { return (Sys_RoleUnitRelationDataTable)Tables[0]; }
        }

        public class Sys_RoleUnitRelationDataTable : SysDataTable<Sys_RoleUnitRelationRow>
        {
            /// <summary>
            /// The example program fills it with ("clerk", 1): the role id as text and the unit id
            /// as decimal.
            /// </summary>
            public Sys_RoleUnitRelationDataTable() : base("Sys_RoleUnitRelation", "RoleID,UnitID", "RoleID", "UnitID:decimal")
            {
            }
        }

        public class Sys_RoleUnitRelationRow : SysDataRow
        {
            internal Sys_RoleUnitRelationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
