/*
 * Gives a one-table DataSet of persons keyed by decimal PersonID, with a key lookup and typed
 * PersonUserCode.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Person : SysDataSet
    {
        public Sys_Person() : base(new Sys_PersonDataTable())
        {
        }

        public Sys_PersonDataTable _Sys_Person
        {
            get { return (Sys_PersonDataTable)Tables[0]; }
        }

        public class Sys_PersonDataTable : SysDataTable<Sys_PersonRow>
        {
            /// <summary>
            /// Four columns are decimal. PersonPositionID and PersonLevel are text even though
            /// their names end like ids.
            /// </summary>
            public Sys_PersonDataTable() : base("Sys_Person", "PersonID", "PersonID:decimal", "PersonName", "PersonUserCode", "UnitID:decimal", "DeptID:decimal", "PersonPositionID", "PersonLevel", "Enable:decimal")
            {
            }

            /// <summary>
            /// Uses the key index and returns null when no row has that PersonID.
            /// </summary>
            public Sys_PersonRow FindByPersonID(decimal personID)
            {
                return (Sys_PersonRow)Rows.Find(personID);
            }
        }

        public class Sys_PersonRow : SysDataRow
        {
            internal Sys_PersonRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reads null for DBNull.
            /// </summary>
            public string PersonUserCode
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
