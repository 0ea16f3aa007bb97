/*
 * A typed data set with one table, Sys_UserUnitRelation, which pairs users with units. Its row
 * class declares no typed properties of its own.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_UserUnitRelation : SysDataSet
    {
        public Sys_UserUnitRelation() : base(new Sys_UserUnitRelationDataTable())
        {
        }

        public Sys_UserUnitRelationDataTable _Sys_UserUnitRelation
        {
            // This cast holds only while the table passed to the base constructor stays first in
            // Tables.
            get { return (Sys_UserUnitRelationDataTable)Tables[0]; }
        }

        public class Sys_UserUnitRelationDataTable : SysDataTable<Sys_UserUnitRelationRow>
        {
            /// <summary>
            /// The second argument names the pair UserID,UnitID, and no row property is declared
            /// for either column.
            /// </summary>
            public Sys_UserUnitRelationDataTable() : base("Sys_UserUnitRelation", "UserID,UnitID", "UserID", "UnitID:decimal")
            {
            }
        }

        public class Sys_UserUnitRelationRow : SysDataRow
        {
            internal Sys_UserUnitRelationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
