/*
 * Maintains roles in Sys_Role through the global database operator: an existence check, a paged
 * list with its total, lookups by role id and by user, and adding, modifying and soft-deleting.
 * Role and user ids are text placed inside quoted SQL literals after EscapeSql doubles their
 * quotes, while unit ids go through ToNumericLiteral. AddRole and ModiRole take a typed row or its
 * dataset and write the row's whole dataset in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GarveVik.Base.DbLink;
using System.Data;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// 角色处理类
    /// </summary>
    public class RoleMethod
    {
        /// <summary>
        /// 是否存在角色
        /// </summary>
        /// <param name="roleid">角色ID</param>
        /// <returns>如果存在返回真，否则返回假</returns>
        public static bool ExistsRole(string roleid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            bool result = false;
            // Only enabled roles count, so an id whose role was soft-deleted by DelRole is
            // reported as not existing.
            string sqlcmd = string.Format(@"SELECT a.ROLEID
                  FROM Sys_Role a
                  WHERE a.ROLEID = '{0}' AND a.ENABLE = 1",
                  EscapeSql(roleid));
            Sys_Role.Sys_RoleRow dr = dbOperator.DataRowRead<Sys_Role, Sys_Role.Sys_RoleRow>("Sys_Role", sqlcmd);
            // A null row leaves result false; any returned row makes it true.
            if (dr != null)
            {
                result = true;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 获取角色
        /// </summary>
        /// <param name="startRec">开始页</param>
        /// <param name="recNum">页记录数</param>
        /// <param name="totalcount">总记录数</param>
        /// <returns></returns>
        public static DataSet GetRole(int startRec, int recNum, ref int totalcount, string unitid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库查询
            DataSet dstData = new DataSet();
            string condition="";
            if (!string.IsNullOrEmpty(unitid))
            {
                // The unit filter is optional, e.g. unitid "12" gives AND a.UNITID = 12. The LEFT
                // JOIN keeps roles whose unit is missing, with a null UNITNAME.
                condition = string.Format("AND a.UNITID = {0}", ToNumericLiteral(unitid));
            }
            string sqlcmd = string.Format(@"SELECT a.*,b.UNITNAME
                  FROM Sys_Role a 
                          LEFT JOIN SYS_UNIT b ON a.UNITID = b.UNITID
                  WHERE a.ENABLE = 1 {0}",condition);

            dstData = dbOperator.Read(sqlcmd, startRec, recNum);
            // The total wraps the unpaged query as a subquery and counts its ROLEID values, so it
            // covers all pages with the same filter.
            sqlcmd = string.Format(@"SELECT COUNT(a.ROLEID)
                  FROM ({0}) a",
                  sqlcmd);
            totalcount = dbOperator.QueryScalar<int>(sqlcmd);
            #endregion

            return dstData;
        }

        /// <summary>
        /// 根据角色ID获取角色
        /// </summary>
        /// <param name="roleid">角色ID</param>
        /// <returns></returns>
        public static Sys_Role GetRoleByRoleID(string roleid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库查询
            Sys_Role dstData = new Sys_Role();
            string sqlcmd = string.Format(@"SELECT a.*,b.UNITNAME
                  FROM Sys_Role a 
                          LEFT JOIN SYS_UNIT b ON a.UNITID = b.UNITID
                  WHERE a.ENABLE = 1 AND a.ROLEID = '{0}'",
                  EscapeSql(roleid));
            dstData = dbOperator.Read<Sys_Role>(dstData._Sys_Role.TableName, sqlcmd);
            // When no enabled row has this id, an exception is raised rather than an empty dataset
            // returned.
            if (dstData.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            #endregion

            return dstData;
        }

        /// <summary>
        /// 根据用户ID获取用户下的角色
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <returns></returns>
        public static Sys_Role GetRoleByUserID(string userid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库查询
            Sys_Role dstData = new Sys_Role();
            // Roles are reached through SYS_ROLEUSERRELATION, so a role appears once per relation
            // row. A user with no roles gets an empty dataset, not an exception.
            string sqlcmd = string.Format(@"SELECT a.*
                  FROM Sys_Role a 
                          JOIN SYS_ROLEUSERRELATION b ON a.ROLEID = b.ROLEID
                          JOIN SYS_USER c ON b.USERID = c.USERID    
                  WHERE a.ENABLE = 1 AND c.USERID = '{0}'",
                  EscapeSql(userid));
            dstData = dbOperator.Read<Sys_Role>(dstData._Sys_Role.TableName, sqlcmd);
            #endregion

            return dstData;
        }

        /// <summary>
        /// 新增加角色加到数据集
        /// </summary>
        /// <param name="drrole">角色数据行</param>
        /// <returns></returns>
        public static bool AddRole(Sys_Role.Sys_RoleRow drrole)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 一般性检查
            if (drrole == null)
            {
                throw new Exception("不能保存空的数据行!");
            }
            // The existence check runs before the transaction, and a clash with an enabled role
            // returns false without writing.
            string roleid = drrole.RoleID;
            if (ExistsRole(roleid))
            {
                return false;
            }
            // The whole dataset that owns the row is passed to Update, so other pending changes in
            // it are written too.
            Sys_Role ds = (Sys_Role)drrole.Table.DataSet;
            #endregion

            #region 读数据库
            dbOperator.BeginTransaction();
            bool result = dbOperator.Update<Sys_Role>(ds);
            dbOperator.EndTransaction(result);
            #endregion

            #region 结果处理
            return result;
            #endregion
        }

        /// <summary>
        /// 新增加角色加到数据集
        /// </summary>
        /// <param name="dsuser">角色信息</param>
        /// <returns></returns>
        public static bool AddRole(Sys_Role dsuser)
        {
            if (dsuser._Sys_Role.Rows.Count > 0)
            {
                // Only the first row is passed on; an empty table returns false without database
                // access.
                return AddRole((Sys_Role.Sys_RoleRow)dsuser._Sys_Role.Rows[0]);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改角色
        /// </summary>
        /// <param name="drrole">角色数据行</param>
        /// <returns></returns>
        public static bool ModiRole(Sys_Role.Sys_RoleRow drrole)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            // The null check comes before BeginTransaction, so a null row leaves no transaction
            // open.
            if (drrole == null)
            {
                throw new Exception("不能保存空的数据行!");
            }
            #endregion

            #region 开始事务
            dbOperator.BeginTransaction();
            #endregion

            #region 读数据库
            Sys_Role ds = (Sys_Role)drrole.Table.DataSet;
            if (ds._Sys_Role.Columns.Contains("UNITNAME"))
            {
                // UNITNAME comes from the join in GetRole and GetRoleByRoleID. It is removed from
                // the caller's dataset before Update, so that dataset no longer has the column
                // afterwards.
                ds._Sys_Role.Columns.Remove("UNITNAME");
            }

            bool result = dbOperator.Update<Sys_Role>(ds);
            dbOperator.EndTransaction(result);
            #endregion

            #region 结果处理
            return result;
            #endregion
        }

        /// <summary>
        /// 修改角色
        /// </summary>
        /// <param name="dsuser">角色信息</param>
        /// <returns></returns>
        public static bool ModiRole(Sys_Role dsuser)
        {
            if (dsuser._Sys_Role.Rows.Count > 0)
            {
                return ModiRole((Sys_Role.Sys_RoleRow)dsuser._Sys_Role.Rows[0]);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleid"></param>
        /// <returns></returns>
        public static bool DelRole(string roleid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置
            // Deletion only sets ENABLE to 0, and unlike DeleteFlowRole it does not look for
            // linked users first.
            string sqlcmd = string.Format(@"UPDATE Sys_Role
                  SET ENABLE = 0
                  WHERE ROLEID = '{0}'",
                  EscapeSql(roleid));
            dbOperator.BeginTransaction();
            bool result = dbOperator.ExcuteCommand(sqlcmd);
            dbOperator.EndTransaction(result);
            #endregion

            #region 结果处理
            return result;
            #endregion
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes, e.g. O'Brien gives O''Brien. A null value stays null, and
            // string.Format then inserts nothing, leaving an empty quoted literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将编号转换为数值字面量
        /// </summary>
        /// <param name="value">编号</param>
        /// <returns></returns>
        private static string ToNumericLiteral(string value)
        {
            decimal number;
            // Parsing matches PersonMethod's copy: spaces, a sign and a decimal point are allowed,
            // e.g. " 12 " gives 12, and any other text throws ArgumentException.
            if (!decimal.TryParse(value, NumberStyles.Integer | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("编号格式不正确!");
            }
            return number.ToString(CultureInfo.InvariantCulture);
        }
    }
}
