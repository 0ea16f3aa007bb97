/*
 * Keeps role and user rights in four relation tables through the global database operator. Unit
 * scope rows are keyed by role or user alone, and function rows by role or user plus unit. Each
 * save first deletes the old rows with a Del method, passing its own operator so the delete and
 * the insert share one transaction, and then writes the new dataset. The Get methods read the
 * tables with optional filters. The joint queries merge a user's own rows with the rows granted
 * through the roles listed in Sys_RoleUserRelation. Every string placed into SQL text is escaped
 * by SqlQuote.
 */
using System;
using GarveVik.Base.DbLink;
using System.Data;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Saves and reads unit scope and function rights for roles and users, and deletes them before
    /// each save. A delete given the caller's operator joins that operator's transaction.
    /// </summary>
    public class RightMethod
    {
        #region 角色模块

        /// <summary>
        /// 保存角色权限
        /// </summary>
        public static Boolean SaveRoleRight(Sys_RoleUnitRelation dsRoleUnit, Sys_RoleFunctionUnitRelation dsRoleFunction, string sRoleID, string sUnitID)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();
            bool bUpdateSuccess = false;
            // False once the unit scope failed to save, so a later function save cannot report success.
            bool bUnitSaved = true;

            #region 角色单位
            // Only the first table of the dataset is checked. A null dataset, or one with no rows,
            // skips this section, and bUnitSaved stays true.
            if (dsRoleUnit != null && dsRoleUnit.Tables[0].Rows.Count > 0)
            {
                // All unit rows of the role are deleted in the same transaction before the new set
                // is written, so the saved set replaces the old one instead of merging with it.
                dbOp.BeginTransaction();
                // When the delete reports failure, Update is skipped, and the transaction ends
                // with the current value of bUpdateSuccess.
                if (DelRoleUnit(sRoleID, dbOp))
                {
                    bUpdateSuccess = dbOp.Update(dsRoleUnit);
                }
                dbOp.EndTransaction(bUpdateSuccess);
                bUnitSaved = bUpdateSuccess;
            }
            #endregion
            #region 角色权限
            // This section opens its own transaction. The unit scope above has already been
            // committed or ended, so a failure here does not undo it.
            if (dsRoleFunction != null && dsRoleFunction.Tables[0].Rows.Count > 0)
            {
                dbOp.BeginTransaction();
                // Only the function rows of sUnitID are deleted first. The role's function rows
                // for other units stay in place.
                if (DelRoleFun(sRoleID, sUnitID, dbOp))
                {
                    // For example, if the unit save returned false and this update returns true,
                    // the result is still false, and the function transaction ends with false.
                    bUpdateSuccess = dbOp.Update(dsRoleFunction) && bUnitSaved;
                }
                dbOp.EndTransaction(bUpdateSuccess);
            }
            #endregion
            // True only when every save that ran succeeded. It is false when neither dataset had
            // rows.
            return bUpdateSuccess;
        }
        /// <summary>
        /// 获取角色在某单位下的授权集
        /// </summary>
        public static Sys_RoleUnitRelation GetRoleUnit(string roleid, string unitid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = "";
            if (!string.IsNullOrEmpty(roleid))
            {
                // Conditions are appended after "WHERE 1= 1", so no filter still gives valid SQL.
                // For example, roleid r1 alone gives "WHERE 1= 1  AND a.ROLEID = 'r1'", and both
                // filters empty reads every row.
                wherestr = wherestr + " AND a.ROLEID = '" + SqlQuote(roleid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr = wherestr + " AND a.UNITID = '" + SqlQuote(unitid) + "'";
            }
            string sqlCmd = string.Format(@"SELECT a.*
                  FROM Sys_RoleUnitRelation a
                  WHERE 1= 1 {0}", wherestr);

            Sys_RoleUnitRelation ds = new Sys_RoleUnitRelation();
            // The new dataset is used only to get the table name; Read returns the dataset that is
            // kept.
            ds = db.Read<Sys_RoleUnitRelation>(ds._Sys_RoleUnitRelation.TableName, sqlCmd);

            return ds;
        }
        /// <summary>
        /// 获取角色在某单位下的功能授权集
        /// </summary>
        public static Sys_RoleFunctionUnitRelation GetRoleFunction(string roleid, string unitid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = "";
            if (!string.IsNullOrEmpty(roleid))
            {
                wherestr = wherestr + " AND a.ROLEID = '" + SqlQuote(roleid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr = wherestr + " AND a.UNITID = '" + SqlQuote(unitid) + "'";
            }
            string sqlCmd = string.Format(@"SELECT a.*
                  FROM Sys_RoleFunctionUnitRelation a
                  WHERE 1= 1 {0}", wherestr);

            Sys_RoleFunctionUnitRelation ds = new Sys_RoleFunctionUnitRelation();
            ds = db.Read<Sys_RoleFunctionUnitRelation>(ds._Sys_RoleFunctionUnitRelation.TableName, sqlCmd);

            return ds;
        }


        #endregion

        #region 用户模块


        /// <summary>
        /// 保存用户权限
        /// </summary>
        public static Boolean SaveUserRight(Sys_UserUnitRelation dsUserUnit, Sys_UserFunctionUnitRelation dsUserFunction, string sUserID, string sUnitID)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();
            bool bUpdateSuccess = false;
            bool bUnitSaved = true;

            #region 用户单位
            // Follows the same order as SaveRoleRight: the unit rows are replaced in one
            // transaction, then the function rows of sUnitID in a second one.
            if (dsUserUnit != null && dsUserUnit.Tables[0].Rows.Count > 0)
            {
                // Clears every unit row of the user, in the same transaction, before the new set is
                // written.
                dbOp.BeginTransaction();
                if (DelUserUnit(sUserID, dbOp))
                {
                    bUpdateSuccess = dbOp.Update(dsUserUnit);
                }
                dbOp.EndTransaction(bUpdateSuccess);
                bUnitSaved = bUpdateSuccess;
            }
            #endregion
            #region 用户权限
            if (dsUserFunction != null && dsUserFunction.Tables[0].Rows.Count > 0)
            {
                dbOp.BeginTransaction();
                // Only the user's function rows for sUnitID are deleted, so rows for other units
                // are kept.
                if (DelUserFun(sUserID, sUnitID, dbOp))
                {
                    bUpdateSuccess = dbOp.Update(dsUserFunction) && bUnitSaved;
                }
                dbOp.EndTransaction(bUpdateSuccess);
            }
            #endregion
            // True only when every save that ran succeeded, or false if neither dataset had rows.
            return bUpdateSuccess;
        }
        /// <summary>
        /// 获取用户在某单位下的授权集
        /// </summary>
        public static Sys_UserUnitRelation GetUserUnit(string userid, string unitid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = "";
            if (!string.IsNullOrEmpty(userid))
            {
                // Filters work as in the role queries; empty userid and unitid return every row of
                // the table.
                wherestr = wherestr + " AND a.userid = '" + SqlQuote(userid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr = wherestr + " AND a.unitid = '" + SqlQuote(unitid) + "'";
            }
            string sqlCmd = string.Format(@"SELECT a.*
                  FROM Sys_UserUnitRelation a
                  WHERE 1= 1 {0}", wherestr);

            Sys_UserUnitRelation ds = new Sys_UserUnitRelation();
            ds = db.Read<Sys_UserUnitRelation>(ds._Sys_UserUnitRelation.TableName, sqlCmd);

            return ds;
        }
        /// <summary>
        /// 获取用户在某单位下的功能授权集
        /// </summary>
        public static Sys_UserFunctionUnitRelation GetUserFuction(string userid, string unitid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = "";
            if (!string.IsNullOrEmpty(userid))
            {
                wherestr = wherestr + " AND a.userid = '" + SqlQuote(userid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr = wherestr + " AND a.unitid = '" + SqlQuote(unitid) + "'";
            }
            string sqlCmd = string.Format(@"SELECT a.*
                  FROM Sys_UserFunctionUnitRelation a
                  WHERE 1= 1 {0}", wherestr);

            Sys_UserFunctionUnitRelation ds = new Sys_UserFunctionUnitRelation();
            ds = db.Read<Sys_UserFunctionUnitRelation>(ds._Sys_UserFunctionUnitRelation.TableName, sqlCmd);

            return ds;
        }
        /// <summary>
        /// 获取用户自有及角色的数据访问授权
        /// </summary>
        public static DataSet GetUserJointUnit(string userid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            if (string.IsNullOrEmpty(userid))
            {
                // The check comes before any SQL is built, so an empty id throws a plain Exception
                // instead of querying.
                throw new Exception("用户ID不能为空!");
            }
            // The first half lists units assigned to the user directly, and the second half lists
            // units of the roles the user belongs to. The WHERE on b.UserID keeps only joined rows
            // for this user. UNION merges both lists and drops duplicate unit ids.
            string sqlCmd = string.Format(@"SELECT unitid 
                  FROM Sys_UserUnitRelation u   
                  WHERE u.userid = '{0}' 
                  UNION 
                  SELECT unitid 
                  FROM Sys_RoleUnitRelation  a
                           left JOIN Sys_RoleUserRelation b ON a.RoleID = b.RoleID
                  WHERE b.UserID = '{0}'", SqlQuote(userid));
            DataSet ds = new DataSet();
            ds = db.Read(sqlCmd);
            return ds;
        }
        /// <summary>
        /// 获取用户自有及角色的功能授权
        /// </summary>
        public static DataSet GetUserJointFunction(string userid, string unitid)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = "";
            if (!string.IsNullOrEmpty(userid))
            {
                wherestr = wherestr + " AND userid = '" + SqlQuote(userid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr = wherestr + " AND unitid = '" + SqlQuote(unitid) + "'";
            }
            // The optional filters apply only to the user's own function rows. The role half is
            // filtered by userid alone, so role functions of every unit are included. When userid
            // is empty, the first half is unfiltered by user, and the role half looks for
            // userid=''.
            string sqlCmd = string.Format(@"SELECT DISTINCT(functionname) FROM Sys_UserFunctionUnitRelation WHERE 1=1 {0}
                  UNION SELECT functionname FROM Sys_RoleFunctionUnitRelation rf  WHERE rf.roleid IN (SELECT roleid FROM SYS_ROLEUSERRELATION r WHERE r.userid='{1}' )
                  ", wherestr, SqlQuote(userid));
            DataSet ds = new DataSet();
            ds = db.Read(sqlCmd);
            return ds;
        }
  

        #endregion

        #region 公共数据删除

        /// <summary>
        /// 删除角色单位范围
        /// </summary>
        public static Boolean DelRoleUnit(string roleid, IDbOperator db = null)
        {
            db = db ?? DataBaseVar.GetGlobalDbOperator();
            string vSQLStr = string.Empty;
            // Deletes the role's unit rows for every unit, unlike DelRoleFun, which is limited to
            // one unit.
            vSQLStr = string.Format("DELETE FROM Sys_RoleUnitRelation WHERE ROLEID = '{0}'", SqlQuote(roleid));
            // When a caller passes its operator, this delete runs in the caller's open
            // transaction. When db is null, the global operator is fetched here.
            bool result = db.ExcuteCommand(vSQLStr);
            return result;
        }
        /// <summary>
        /// 删除角色权限
        /// </summary>
        public static Boolean DelRoleFun(string roleid, string sUnitID, IDbOperator db = null)
        {
            db = db ?? DataBaseVar.GetGlobalDbOperator();
            string vSQLStr = string.Empty;
            // Both the role and the unit must match, so a save for one unit leaves the function
            // rows of the other units alone.
            vSQLStr = string.Format("DELETE FROM Sys_RoleFunctionUnitRelation WHERE ROLEID = '{0}' and unitid='{1}'", SqlQuote(roleid), SqlQuote(sUnitID));
            bool result = db.ExcuteCommand(vSQLStr);
            return result;
        }
          /// <summary>
        /// 删除用户单位范围
        /// </summary>
        public static Boolean DelUserUnit(string userid, IDbOperator db = null)
        {
            db = db ?? DataBaseVar.GetGlobalDbOperator();
            string vSQLStr = string.Empty;
            // Removes every unit row of the user, whatever the unit.
            vSQLStr = string.Format("DELETE FROM Sys_UserUnitRelation WHERE USERID = '{0}'", SqlQuote(userid));
            bool result = db.ExcuteCommand(vSQLStr);
            return result;
        }
        /// <summary>
        /// 删除用户权限
        /// </summary>
        public static Boolean DelUserFun(string userid, string sUnitID, IDbOperator db = null)
        {
            db = db ?? DataBaseVar.GetGlobalDbOperator();

            string vSQLStr = string.Empty;
            // Like DelRoleFun, this is limited to one user and one unit. An unmatched pair still
            // runs the command, and the result comes from ExcuteCommand.
            vSQLStr = string.Format("DELETE FROM Sys_UserFunctionUnitRelation WHERE USERID = '{0}' and unitid='{1}'", SqlQuote(userid), SqlQuote(sUnitID));
            bool result = db.ExcuteCommand(vSQLStr);
            return result;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // For example, a name containing it's is written into the SQL as it''s. Null passes
            // through as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
