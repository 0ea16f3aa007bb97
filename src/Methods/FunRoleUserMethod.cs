/*
 * Manages flow function roles (posts) in Sys_FlowFunctionRole_New and the users assigned to them
 * in Sys_FunroleUserRelation_New. Reads take caller SQL or an id; saves check for a duplicate
 * priority or a duplicate post-user pair and then write through the operator's Update inside a
 * transaction. A post row is only disabled on delete, while a post-user row is removed outright,
 * and each delete is refused while the audit detail tables name the post or user as the next step.
 * Text values are escaped with SqlText and numeric text goes through SqlNumber before
 * concatenation.
 */
using System;
using System.Globalization;
using System.Linq;

using GarveVik.Base.DbLink;
using GarveVik.Base.Enumerate;
using GarveVik.Data.SysManage;
using System.Data;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Static members only, with no state; each call fetches the global operator.
    /// </summary>
    public class FunRoleUserMethod
    {
        /// <summary>
        /// 获取功能角色
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="unitid">基层或基层下属部门的单位ID</param>
        /// <returns>功能角色数据集</returns>
        public static DataSet GetFunRole(string sql, decimal unitid)
        {
           
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            System.Data.DataSet dsFunRole = null;
            // An empty or null sql returns null, not an empty set. The caller's query must accept
            // a trailing condition and ORDER BY: " and " is chosen when "where" appears anywhere
            // in its lowercased text, " where " otherwise.
            if (!string.IsNullOrEmpty(sql))
            {
                // The unit passed in is mapped to its financial unit, only enabled roles of that
                // unit are kept, and the rows come back ordered by PriorityLevel.
                sql += (sql.ToLower().IndexOf("where") >= 0 ? " and " : " where ") 
                    + " FinUnitID = " 
                    + UnitMethod.FindFinaUnitInfoByUnitId(unitid).UnitID
                    +" and enable = 1";

                sql += " order by PriorityLevel";
                dsFunRole = dbhelper.Read(sql);
            }
            return dsFunRole;
        }

        /// <summary>
        /// 根据岗位代码获取功能角色
        /// </summary>
        /// <param name="postid">岗位ID</param>
        /// <returns></returns>
        public static Sys_FlowFunctionRole_New GetFunRoleByPostID(string postid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            Sys_FlowFunctionRole_New dsData = new Sys_FlowFunctionRole_New();
            // A non-numeric postid becomes NULL and matches nothing, which leads to the exception
            // below.
            string sql = " select * from Sys_FlowFunctionRole_New where postid = " + SqlNumber(postid) + " and enable = 1";
            dsData = dbhelper.Read<Sys_FlowFunctionRole_New>(dsData._Sys_FlowFunctionRole_New.TableName, sql);
            // A missing or disabled post throws instead of returning an empty set.
            if (dsData.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return dsData;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dialogmanner">窗口类型</param>
        /// <param name="dsFunRole">保存</param>
        /// <param name="beforePriLevel">原来的优先级 在Update的情况使用</param>
        /// <returns>操作标志</returns>
        public static bool SaveFunRole(DialogManner dialogmanner, Sys_FlowFunctionRole_New dsFunRole, int beforePriLevel)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            bool bRet = false;
            string sql = string.Empty;
            // Only the first row of the set is checked and adjusted here.
            Sys_FlowFunctionRole_New.Sys_FlowFunctionRole_NewRow drFunRole = dsFunRole._Sys_FlowFunctionRole_New[0];
            if (drFunRole == null)
                throw new Exception("不能保存空的数据行");
            // The transaction is opened before the duplicate check; an exception thrown below
            // rolls it back before it leaves.
            dbhelper.BeginTransaction();

            try
            {
                //检查优先级是否重复
                decimal posid = drFunRole.PostID;
                // Counts posts of the same function at the requested priority, regardless of
                // Enable. With posid > 0 the row itself is left out, so saving a post at its
                // current priority passes; a row with PostID 0 or less is compared against all
                // rows.
                sql = @" select count(postid) from Sys_FlowFunctionRole_New where FunctionId = '" +
                            SqlText(drFunRole.FunctionId) + "' and prioritylevel = " + drFunRole.PriorityLevel + ((posid > 0)? (" and postid != " + posid) : string.Empty);

                if (dbhelper.QueryScalar<int>(sql) > 0)
                    throw new Exception("您所填写的优先级已经存在,请重新填写!");

                switch (dialogmanner)
                {
                    case DialogManner.NewDialog:
                        // A new post gets its PostID from IdCodeManager; any failure there is
                        // rethrown as one message, and the outer catch then ends the transaction
                        // with false.
                        try { drFunRole.PostID = IdCodeManager.GetId("Sys_FlowFunctionRole_New", "PostID"); }
                        catch { throw new Exception("生成PostID失败!"); }

                        //财务单位
                        drFunRole.FinUnitID = UnitMethod.FindFinaUnitInfoByUnitId(drFunRole.FinUnitID).UnitID;

                        break;
                    case DialogManner.EditDialog:
                        // Every post of the same function above both the old and the new priority
                        // moves up by one, so none lands on the new priority. Example: beforePriLevel
                        // 3 kept at 3 turns priorities 4 and 5 into 5 and 6. A value of 0 or less
                        // skips the shift.
                        if (beforePriLevel > 0)
                        {
                            sql = " update Sys_FlowFunctionRole_New set prioritylevel = prioritylevel + 1 where prioritylevel > "
                                + Math.Max(beforePriLevel, drFunRole.PriorityLevel) + " and FunctionId = '" + SqlText(drFunRole.FunctionId) + "'";
                            dbhelper.ExcuteCommand(sql);
                        }

                        break;
                }
                // Update runs for both new and edited rows, and its result is what EndTransaction
                // receives.
                bRet = dbhelper.Update<Sys_FlowFunctionRole_New>(dsFunRole);
            }
            catch
            {
                // Any failure, including the duplicate-priority message, ends the transaction with
                // false before the exception goes on to the caller.
                dbhelper.EndTransaction(false);
                throw;
            }

            dbhelper.EndTransaction(bRet);
            return bRet;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="postid">岗位ID</param>
        /// <returns>操作标志</returns>
        public static bool DeleteFunRole(string postid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            bool bRet = false;
            //是否在流程中使用过
            string sql = string.Format(@"select sum(a) as num from (
                                        select count(NextPostID) as a from Ast_CfgAuditDetail_New where {0}
                                        union 
                                        select count(NextPostID) as a from Ast_DisPoseAuditDetail_New where {0}
                                        union
                                        select count(NextPostID) as a from Ast_LeaseAuditDetail_New where {0} 
                                        ) as tableA", " NextPostID = " + SqlNumber(postid));
            if (dbhelper.QueryScalar<int>(sql) > 0)
            {
                throw new Exception("该岗位已经使用过,不允许删除!");
            }
            //逻辑删除
            sql = "update Sys_FlowFunctionRole_New set Enable = 0 where postid =" + SqlNumber(postid);
            bRet = dbhelper.ExcuteCommand(sql);

            return bRet;
        }

        #region Sys_FunroleUserRelation_New

        /// <summary>
        /// 获取功能角色用户信息
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>Sys_FunroleUserRelation_New</returns>
        public static Sys_FunroleUserRelation_New GetFunRoleUserRalation(string sql)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            Sys_FunroleUserRelation_New dsFunRoleUserRl = new Sys_FunroleUserRelation_New();
            // The caller's query is run as given, and its columns fill the typed relation table.
            dsFunRoleUserRl = dbhelper.Read<Sys_FunroleUserRelation_New>(dsFunRoleUserRl._Sys_FunroleUserRelation_New.TableName, sql);
            return dsFunRoleUserRl;
        }

        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="dialogmanner">窗口类型</param>
        /// <param name="dsFunRoleUserRl">岗位用户数据</param>
        /// <returns>操作标志</returns>
        public static bool SaveFunRoleUserRalation(DialogManner dialogmanner, Sys_FunroleUserRelation_New dsFunRoleUserRl)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            bool bRet = false;

            // A null set or null first row throws; only the first row's PostID and UserID are
            // checked for a duplicate.
            if (dsFunRoleUserRl == null || dsFunRoleUserRl._Sys_FunroleUserRelation_New[0] == null)
            {
                throw new Exception("不能保存空的数据行!");
            }
            //查询是否存在
            string sql = "select count(userid) from Sys_FunroleUserRelation_New where postid = "
                + dsFunRoleUserRl._Sys_FunroleUserRelation_New[0].PostID
                + " and userid = '" + SqlText(dsFunRoleUserRl._Sys_FunroleUserRelation_New[0].UserID) + "'";

            if (dbhelper.QueryScalar<int>(sql) > 0)
                throw new Exception("您所填写的用户已经在此岗位中,请选择其他用户!");

            // Only the Update runs inside the transaction, which is ended with its result.
            dbhelper.BeginTransaction();
            //保存
            bRet = dbhelper.Update<Sys_FunroleUserRelation_New>(dsFunRoleUserRl);

            dbhelper.EndTransaction(bRet);
            return bRet;
        }

        /// <summary>
        /// 根据用户ID删除用户信息
        /// </summary>
        /// <param name="postid">岗位ID</param>
        /// <param name="userid">用户ID</param>
        /// <returns>操作结果</returns>
        public static bool DeleteFunRoleUserRalation(string postid,string userid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            bool bRet = false;
            //是否在流程中使用过
            string sql = string.Format(@"select sum(a) as num from (
                                        select count(NextAuditorID) as a from Ast_CfgAuditDetail_New where {0}
                                        union 
                                        select count(NextAuditorID) as a from Ast_DisPoseAuditDetail_New where {0}
                                        union
                                        select count(NextAuditorID) as a from Ast_LeaseAuditDetail_New where {0} 
                                        ) as tableA", " NextAuditorID = '" + SqlText(userid) + "'");
            if (dbhelper.QueryScalar<int>(sql) > 0)
            {
                throw new Exception("该用户已经在流程中使用过,不允许删除!");
            }
            //直接删除
            sql = "delete from Sys_FunroleUserRelation_New where postid = '" + SqlText(postid) + "' and userid='" + SqlText(userid) + "'";
            bRet = dbhelper.ExcuteCommand(sql);

            return bRet;
        }
        #endregion Sys_FunroleUserRelation_New

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Same escaping as DeptMethod.SqlText: null gives an empty string and each quote is
            // doubled.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 将数字文本转换为SQL数值，无效时为NULL
        /// </summary>
        private static string SqlNumber(string value)
        {
            // Same as DeptMethod.SqlNumber: invariant parse with thousands separators, and "NULL"
            // when the text is not a number.
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            return "NULL";
        }

    }
}
