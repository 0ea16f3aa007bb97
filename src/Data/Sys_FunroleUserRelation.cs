/*
 * Gives a one-table DataSet linking function roles to users, where the key is the pair itself.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_FunroleUserRelation : SysDataSet
    {
        public Sys_FunroleUserRelation() : base(new Sys_FunroleUserRelationDataTable())
        {
        }

        public Sys_FunroleUserRelationDataTable _Sys_FunroleUserRelation
        {
            get { return (Sys_FunroleUserRelationDataTable)Tables[0]; }
        }

        public class Sys_FunroleUserRelationDataTable : SysDataTable<Sys_FunroleUserRelationRow>
        {
            /// <summary>
            /// Both columns are text and together form the key. The same user may hold several
            /// roles, but not one role twice.
            /// </summary>
            public Sys_FunroleUserRelationDataTable() : base("Sys_FunroleUserRelation", "RoleID,UserID", "RoleID", "UserID")
            {
            }
        }

        public class Sys_FunroleUserRelationRow : SysDataRow
        {
            internal Sys_FunroleUserRelationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
