/*
 * Gives a one-table DataSet tying roles to users, keyed by the pair.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_RoleUserRelation : SysDataSet
    {
        public Sys_RoleUserRelation() : base(new Sys_RoleUserRelationDataTable())
        {
        }

        public Sys_RoleUserRelationDataTable _Sys_RoleUserRelation
        {
            get { return (Sys_RoleUserRelationDataTable)Tables[0]; }
        }

        public class Sys_RoleUserRelationDataTable : SysDataTable<Sys_RoleUserRelationRow>
        {
            /// <summary>
            /// Both columns are text. Rows.Add(values) takes the role first and the user second, as
            /// the example does.
            /// </summary>
            public Sys_RoleUserRelationDataTable() : base("Sys_RoleUserRelation", "RoleID,UserID", "RoleID", "UserID")
            {
            }
        }

        public class Sys_RoleUserRelationRow : SysDataRow
        {
            internal Sys_RoleUserRelationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
