/*
 * Saves, reads and soft-deletes flow function roles in Sys_FlowFunctionRole through the global
 * database operator. A save takes a typed row or its dataset. For a new role it assigns a fresh
 * ROLEID and a matching Sequence, then writes the whole dataset inside one transaction. Reads
 * return only enabled roles. Deletion refuses a role still linked in SYS_FUNROLEUSERRELATION and
 * otherwise sets ENABLE to 0.
 */
using System;
using GarveVik.Base.DbLink;
using System.Data;
using GarveVik.Data.SysManage;
using GarveVik.Base.Enumerate;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// 流程岗位处理类
    /// </summary>
    public class FlowRoleMethod
    {        
        /// <summary>
        /// 保存流程岗位信息
        /// </summary>
        /// <param name="dialogmanner">对话框处理方式</param>
        /// <param name="drFlowRole">流程岗位数据行</param>
        /// <returns></returns>
        public static bool SaveFlowRole(DialogManner dialogmanner, Sys_FlowFunctionRole.Sys_FlowFunctionRoleRow drFlowRole)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 一般性检查
            // The null check runs before BeginTransaction, so rejecting a null row leaves no
            // transaction open.
            if (drFlowRole == null)
            {
                throw new Exception("不能保存空的数据行");
            }
            // The row's owning dataset is what gets written, so any other pending changes in that
            // dataset are saved along with this row.
            Sys_FlowFunctionRole dsFlowRole = (Sys_FlowFunctionRole)drFlowRole.Table.DataSet;
            #endregion

            #region 根据对话框处理方式调整数据库
            dbOperator.BeginTransaction();
            switch (dialogmanner)
            {
                case DialogManner.NewDialog:
                    try
                    {
                        // For a new role the id comes from IdCodeManager for this table and column
                        // and is stored as text. If that call fails, the transaction is ended with
                        // false and the error is replaced by a generic message.
                        drFlowRole.RoleID = IdCodeManager.GetId("Sys_FlowFunctionRole", "ROLEID").ToString();
                    }
                    catch (Exception)
                    {
                        dbOperator.EndTransaction(false);
                        throw new Exception("生成ROLEID失败");
                    }
                    // Sequence takes the same numeric value as the new id, e.g. an id of 37 gives
                    // RoleID "37" and Sequence 37.
                    drFlowRole.Sequence = Convert.ToDecimal(drFlowRole.RoleID);
                    break;
                case DialogManner.EditDialog:
                    break;
                default:
                    break;
            }
            #endregion

            #region 写数据库
            bool result;
            try
            {
                // An exception from Update ends the transaction with false before being rethrown;
                // a normal return passes its flag to EndTransaction.
                result = dbOperator.Update<Sys_FlowFunctionRole>(dsFlowRole);
            }
            catch
            {
                dbOperator.EndTransaction(false);
                throw;
            }
            dbOperator.EndTransaction(result);
            #endregion

            #region 结果处理
            return result;
            #endregion
        }

        /// <summary>
        /// 保存流程岗位信息
        /// </summary>
        /// <param name="dialogmanner">对话框处理方式</param>
        /// <param name="dsFlowRole">流程岗位数据集</param>
        /// <returns></returns>
        public static bool SaveFlowRole(DialogManner dialogmanner, Sys_FlowFunctionRole dsFlowRole)
        {
            if (dsFlowRole._Sys_FlowFunctionRole.Rows.Count > 0)
            {
                // Only the first row goes to the row overload, but since it belongs to dsFlowRole
                // the whole dataset is still written. An empty table returns false without
                // touching the database.
                return SaveFlowRole(dialogmanner, (Sys_FlowFunctionRole.Sys_FlowFunctionRoleRow)
                    dsFlowRole._Sys_FlowFunctionRole.Rows[0]);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据ID获取角色信息
        /// </summary>
        /// <param name="roleid">角色ID</param>
        /// <returns></returns>
        public static Sys_FlowFunctionRole GetFlowRoleInfoByID(string roleid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            Sys_FlowFunctionRole ds = new Sys_FlowFunctionRole();
            // Convert.ToInt32 turns the id into a number before it is joined to the query, e.g.
            // "042" becomes 42, and non-numeric text throws before any query runs.
            sqlcmd = string.Format(@"SELECT * FROM Sys_FlowFunctionRole where enable=1 and roleid=" + Convert.ToInt32(roleid));
            ds = dbOperator.Read<Sys_FlowFunctionRole>("Sys_FlowFunctionRole", sqlcmd);
            #endregion

            return ds;
        }

        /// <summary>
        /// 获取角色信息
        /// </summary>
        /// <returns></returns>
        public static Sys_FlowFunctionRole GetFlowRoleInfo()
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            Sys_FlowFunctionRole ds = new Sys_FlowFunctionRole();
            // Only ROLEID, ROLENAME and MNEMONICS are selected, so other columns of the typed
            // table are not filled from the database.
            sqlcmd = string.Format(@"SELECT ROLEID,ROLENAME,MNEMONICS FROM Sys_FlowFunctionRole where enable=1");
            ds = dbOperator.Read<Sys_FlowFunctionRole>("Sys_FlowFunctionRole",sqlcmd);
            #endregion

            return ds;
        }

        /// <summary>
        /// 删除角色信息
        /// </summary>
        /// <param name="roleid">角色ID</param>
        /// <returns>是否成功</returns>
        public static string DeleteFlowRole(decimal roleid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置
            string sqlcmd = string.Empty;
            string sqlcheck = string.Empty;
            bool result=true;
            // The CASE yields 1 when no user is linked to the role and null otherwise, e.g. two
            // links give count 2 and so null. An empty or null scalar therefore means the role is
            // in use, and deletion is refused.
            sqlcheck = @"select case when count(1)>0 then null when count(1)=0 then 1 end as num from SYS_FUNROLEUSERRELATION where roleid=" + roleid;
            string num = dbOperator.QueryScalar(sqlcheck);
            if(string.IsNullOrEmpty(num))
            throw new Exception("该岗位已经有用户!不允许删除!");
            sqlcmd = string.Format(@"UPDATE Sys_FlowFunctionRole
                  SET ENABLE = 0 
                  WHERE ROLEID =" + roleid);
            dbOperator.BeginTransaction();
            result = dbOperator.ExcuteCommand(sqlcmd);
            dbOperator.EndTransaction(result);
            #endregion

            // The success flag is returned as the text "True" or "False".
            return result.ToString();
        }
    }
}
