/*
 * Gives a one-table DataSet linking posts to users by PostID and UserID, with typed access to
 * both.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FunroleUserRelation_New : SysDataSet
    {
        public Sys_FunroleUserRelation_New() : base(new Sys_FunroleUserRelation_NewDataTable())
        {
        }

        public Sys_FunroleUserRelation_NewDataTable _Sys_FunroleUserRelation_New
        {
            get { return (Sys_FunroleUserRelation_NewDataTable)Tables[0]; }
        }

        public class Sys_FunroleUserRelation_NewDataTable : SysDataTable<Sys_FunroleUserRelation_NewRow>
        {
            /// <summary>
            /// Unlike the older relation table, PostID is decimal. The pair is the key, so one user
            /// can hold many posts.
            /// </summary>
            public Sys_FunroleUserRelation_NewDataTable() : base("Sys_FunroleUserRelation_New", "PostID,UserID", "PostID:decimal", "UserID")
            {
            }
        }

        public class Sys_FunroleUserRelation_NewRow : SysDataRow
        {
            internal Sys_FunroleUserRelation_NewRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// DBNull reads as 0, yet as a key column it cannot stay DBNull once the row is added.
            /// </summary>
            public decimal PostID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Reads null when DBNull. Setting null stores DBNull, which adding a row then rejects.
            /// </summary>
            public string UserID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
