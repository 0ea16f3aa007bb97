/*
 * A typed data set with one table, Sys_UserFunctionUnitRelation, whose rows tie a user and a unit
 * to a function name. Its row class declares a typed property for FunctionName alone.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_UserFunctionUnitRelation : SysDataSet
    {
        public Sys_UserFunctionUnitRelation() : base(new Sys_UserFunctionUnitRelationDataTable())
        {
        }

        public Sys_UserFunctionUnitRelationDataTable _Sys_UserFunctionUnitRelation
        {
            // This cast relies on the table given to the base constructor being first in Tables.
            // Any other table at index 0 would make the cast throw.
            get { return (Sys_UserFunctionUnitRelationDataTable)Tables[0]; }
        }

        public class Sys_UserFunctionUnitRelationDataTable : SysDataTable<Sys_UserFunctionUnitRelationRow>
        {
            /// <summary>
            /// The second argument joins three names with commas, where the other tables here give
            /// one or two. Of these, only FunctionName has a property on the row; UserID and UnitID
            /// have none in this class.
            /// </summary>
            public Sys_UserFunctionUnitRelationDataTable() : base("Sys_UserFunctionUnitRelation", "UserID,UnitID,FunctionName", "UserID", "UnitID:decimal", "FunctionName")
            {
            }
        }

        public class Sys_UserFunctionUnitRelationRow : SysDataRow
        {
            internal Sys_UserFunctionUnitRelationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FunctionName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
