/*
 * Gives a one-table DataSet tying roles to function names per unit, with a three-column key and no
 * typed properties.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_RoleFunctionUnitRelation : SysDataSet
    {
        public Sys_RoleFunctionUnitRelation() : base(new Sys_RoleFunctionUnitRelationDataTable())
        {
        }

        public Sys_RoleFunctionUnitRelationDataTable _Sys_RoleFunctionUnitRelation
        {
            get { return (Sys_RoleFunctionUnitRelationDataTable)Tables[0]; }
        }

        public class Sys_RoleFunctionUnitRelationDataTable : SysDataTable<Sys_RoleFunctionUnitRelationRow>
        {
            /// <summary>
            /// A role may hold the same FunctionName in many units, but only once per unit.
            /// </summary>
            public Sys_RoleFunctionUnitRelationDataTable() : base("Sys_RoleFunctionUnitRelation", "RoleID,UnitID,FunctionName", "RoleID", "UnitID:decimal", "FunctionName")
            {
            }
        }

        public class Sys_RoleFunctionUnitRelationRow : SysDataRow
        {
            internal Sys_RoleFunctionUnitRelationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
