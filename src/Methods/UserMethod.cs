/*
 * Handles user accounts: login checks, password change, paged user lists, saving and soft-deleting
 * users, copying unit permissions and the device field in sys_userextinfo. Login follows userType:
 * "0" looks the name up in ast_person joined to sys_person for the unit, while other values check
 * Sys_User, then role and unit permission, filling the UserRole and UserPost ref strings. AddUser
 * and ModiUser update the user dataset, replace its role links and call SaveAuthentication under a
 * transaction, with dataset overloads passing on only the first row. Paged queries read a page,
 * then wrap the same SQL in a COUNT for the total.
 */
using System;
using System.Data;
using System.Globalization;
using GarveVik.Base.DbLink;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    ///用户管理业务逻辑类
    /// </summary>
    public class UserMethod
    {
        /// <summary>
        /// OA系统中调用 用户单位验证
        /// </summary>
        /// <param name="UnitID"></param>
        /// <param name="userType">0-个人</param>
        /// <param name="UserRole"></param>
        /// <param name="UserPost"></param>
        /// <returns></returns>
        public static bool OAUserValidate(string userName, string UnitID, string userType, ref string UserRole, ref string UserPost)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Empty;
            string AstPersonId = string.Empty;
            bool Result = false;
            // Only userType "0" is checked; any other value returns false without a query. The
            // condition on b.unitid drops rows without a matching sys_person, so the left join
            // acts like an inner join.
            if (userType == "0")
            {
                strSql = string.Format(@"select astpersonid from ast_person a left join sys_person b
                               on a.astpersonid = b.personid
                               where a.left01 ='{0}' and b.unitid = {1} ", EscapeSql(userName), SqlInteger(UnitID));
                // The scalar is only tested for null or empty, so any matching row in the unit
                // passes; UserRole and UserPost are never set in this method.
                AstPersonId = dataOp.QueryScalar(strSql);
                if (!string.IsNullOrEmpty(AstPersonId))
                {
                    Result = true;
                }
                else
                {
                    throw new Exception("用户" + userName + "在国有资产系统中不存在，请联系管理员!");
                }
            }
            return Result;
        }

        /// <summary>
        /// 根据传入用户名，密码判断该用户是否合法
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="userRole">返回变量，如有多个角色则以","分隔，如果没有角色为空(""),如果用户没有角色则不能登录该系统</param>
        /// <returns></returns>
        public static bool UserValidate(string userName, string passWord, string UnitID, string userType, ref string UserRole, ref string UserPost)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Empty;
            string UserPsw = string.Empty;
            bool Result = false;
            DataSet ds = null;
            // The "0" path matches left01 within the unit; on a password match it reads left03
            // into UserRole and returns at once, so UserPost is left untouched and no role or
            // unit-permission check runs.
            if (userType == "0")
            {
                strSql = string.Format(@"select left02 from ast_person a left join sys_person b
                               on a.astpersonid = b.personid
                               where a.left01 ='{0}' and b.unitid = {1} ", EscapeSql(userName), SqlInteger(UnitID));
                UserPsw = dataOp.QueryScalar(strSql);
                if (!string.IsNullOrEmpty(UserPsw))
                {
                    // The stored text is trimmed and lowercased and compared with the lowercased
                    // result of EncryptByDES, so letter case and surrounding spaces in the stored
                    // value do not matter.
                    if (UserPsw.Trim().ToLower() == GarveVik.Base.Security.En_Decrypt.EncryptByDES(passWord).ToLower())
                    {
                        strSql = string.Format(@"select left03 from ast_person a left join sys_person b
                               on a.astpersonid = b.personid
                               where a.left01 ='{0}' and b.unitid = {1} ", EscapeSql(userName), SqlInteger(UnitID));
                        UserRole = dataOp.QueryScalar(strSql);
                        return true;
                    }
                    throw new Exception("登陆密码错误!");
                }
                throw new Exception("用户名不存在!或者连接服务器失败!");
            }

            // Here userName is matched against Sys_User.userid, and only rows with enable = 1
            // count, so a soft-deleted account gets the missing-user exception.
            strSql = @"select userpsw from Sys_User where userid = '" + EscapeSql(userName) + @"' and enable = 1";
            UserPsw = dataOp.QueryScalar(strSql);
            if (!string.IsNullOrEmpty(UserPsw))
            {
                if (UserPsw.Trim().ToLower() == GarveVik.Base.Security.En_Decrypt.EncryptByDES(passWord).ToLower())
                {
                    strSql = @"select ROLEID from Sys_RoleUserRelation WHERE userid='" + EscapeSql(userName) + @"'";
                    ds = dataOp.Read(strSql);

                    if (ds != null)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // Each role id is appended with a trailing comma to whatever UserRole
                            // already held, e.g. roles A and B add "A,B,"; unlike UserPost,
                            // UserRole keeps that trailing comma.
                            UserRole += dr["ROLEID"].ToString() + ",";
                        }
                    }
                    // The admin branch is taken only when the single role is Administrator:
                    // "Administrator," trims to a match, while "Administrator,Audit," does not and
                    // goes through the unit-permission query. The account named system skips the
                    // unit check; other admins must have UnitID as their own Sys_User unit.
                    if (UserRole.TrimEnd(',') == "Administrator")
                    {
                        if (userName != "system")
                        {
                            strSql = "select * from Sys_User where userid = '" + EscapeSql(userName) + "' and unitid = " + SqlInteger(UnitID);
                            if (dataOp.QueryScalar(strSql) != "")
                                Result = true;
                            else
                            {
                                throw new Exception("登陆用户不是该单位用户!");
                            }
                        }
                        else
                            Result = true;

                    }
                    else
                    {
                        // A non-admin may log into UnitID if the unit is granted directly in
                        // SYS_USERUNITRELATION or through any of the user's roles in
                        // SYS_ROLEUNITRELATION; the UNION combines both, with {0} the unit id and
                        // {1} the user id.
                        strSql = String.Format(@"SELECT u.unitid 
                                                      FROM SYS_USERUNITRELATION u   
                                                      WHERE u.userid = '{1}' and unitid={0}
                                                      UNION                   
                                                      select a.unitid from SYS_ROLEUNITRELATION a left JOIN Sys_RoleUserRelation b  on a.roleid=b.roleid where b.userid = '{1}' and unitid={0} "
                                                                                                           , SqlInteger(UnitID)
                                                                                                           , EscapeSql(userName));
                        if (dataOp.QueryScalar(strSql) != string.Empty)
                        {
                            Result = true;
                        }
                        else
                        {
                            throw new Exception("登陆用户没有该单位权限!");
                        }
                    }
                    // UserPost collects the user's roles that also appear in Sys_FlowFunctionRole,
                    // joined by commas with the last one trimmed; it is only built after the unit
                    // check passed, since a failed check throws first.
                    strSql = @"select a.roleid from Sys_FlowFunctionRole a left join sys_funroleuserrelation b on a.roleid=b.roleid where b.userid='" + EscapeSql(userName) + @"'";
                    ds = dataOp.Read(strSql);
                    if (ds != null)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            UserPost += dr["roleid"].ToString() + ",";
                        }
                    }
                    UserPost = UserPost.TrimEnd(',');
                }
                else
                {
                    throw new Exception("登陆密码错误!");
                }
            }
            else
            {
                throw new Exception("用户名不存在!或者连接服务器失败!");

            }
            // Every failing check on the Sys_User path throws, so reaching this line means Result
            // was set to true.
            return Result;
        }

        /// <summary>
        /// 根据传入的用户名，原始密码，新密码更新用户密码
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="oldPsd"></param>
        /// <param name="newPsd"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static bool UpdatePassWord(string userName, string oldPsd, string newPsd, string usertype)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();

            string strSql = string.Empty;
            string UserPsw = string.Empty;
            // usertype "0" reads and writes ast_person's left01 and left02, any other value
            // Sys_User's userid and userpsw; the Sys_User lookup here has no enable filter.
            if (usertype == "0")
                strSql = @" select left02 from ast_person where left01 = '" + EscapeSql(userName) + "'";
            else
                strSql = @"select userpsw from Sys_User where userid = '" + EscapeSql(userName) + @"'";
            UserPsw = dataOp.QueryScalar(strSql);

            // A missing user and a wrong old password both return false rather than throwing,
            // unlike UserValidate.
            if (!string.IsNullOrEmpty(UserPsw))
            {
                if (UserPsw.Trim().ToLower() == GarveVik.Base.Security.En_Decrypt.EncryptByDES(oldPsd).ToLower())
                {
                    // The new value is stored as the lowercased EncryptByDES result, matching the
                    // lowercase comparison used at login.
                    if (usertype == "0")
                        strSql = "update ast_person set left02 = '" + GarveVik.Base.Security.En_Decrypt.EncryptByDES(newPsd).ToLower() + "' where left01='" + EscapeSql(userName) + "'";
                    else
                        strSql = @"update Sys_User set USERPSW = '" + GarveVik.Base.Security.En_Decrypt.EncryptByDES(newPsd).ToLower() + "' where userid='" + EscapeSql(userName) + "'";
                    return dataOp.ExcuteCommand(strSql);
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// 根据传入的用户Id判断该用户表记录是否存在，存在返回true，不存在返回false
        /// </summary>
        /// <param name="userid">用户Id</param>
        /// <returns></returns>
        public static bool ExistsUser(string userid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            bool result = false;
            // No ENABLE filter is applied, so a soft-deleted account still counts as existing;
            // AddUser depends on this to refuse reusing the id and then asks IsDel which case
            // applies.
            string strSql = string.Format(@"SELECT a.USERID
                  FROM Sys_User a
                  WHERE a.USERID = '{0}'", EscapeSql(userid));
            Data.SysManage.Sys_User.Sys_UserRow dr = dataOp.DataRowRead<Data.SysManage.Sys_User, Data.SysManage.Sys_User.Sys_UserRow>("Sys_User", strSql);
            if (dr != null)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 根据传入查询条件查询用户信息
        /// </summary>
        /// <param name="startRec">起始记录行</param>
        /// <param name="recNum">需要返回记录数</param>
        /// <param name="totalcount">符合查询条件的总数量</param>
        /// <param name="unitid">单位id作为必填查询条件</param>
        /// <param name="username">用户名作为可选查询条件</param>
        /// <param name="userid">用户id作为可选查询条件</param>
        /// <returns></returns>
        public static DataSet GetUser(int startRec, int recNum, ref int totalcount, string unitid, string username, string userid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            DataSet result = new DataSet();
            string strSql = string.Empty;
            string sqlCondition = "";
            if (!string.IsNullOrEmpty(unitid))
            {
                // Only SQL Server and Oracle get a unit filter; for Informix and Sybase the switch
                // adds nothing, so unitid is ignored there. The filter keeps users whose unit is
                // the given one or any enabled unit whose unitsyscode begins with its code, and
                // leaves out Administrator role rows; SqlInteger throws if unitid is not a whole
                // number.
                switch (DataBaseVar.GlobalDataBaseType)
                {
                    case DataBaseType.Informix:
                        break;
                    case DataBaseType.MicrosoftSQLServer:
                        sqlCondition = string.Format(@" AND (d.ROLEID != 'Administrator' OR d.ROLEID IS NULL) 
                                           AND a.unitid = SOME(SELECT s.unitid 
                                                               FROM sys_unit s JOIN sys_unit c ON c.UNITID = {0} AND s.unitsyscode LIKE c.unitsyscode + '%' WHERE s.ENABLE = 1) ", SqlInteger(unitid));
                        break;
                    case DataBaseType.Oracle:
                        sqlCondition = string.Format(@" AND (d.ROLEID != 'Administrator' OR d.ROLEID IS NULL) 
                                           AND a.unitid = SOME(SELECT s.unitid 
                                                               FROM sys_unit s JOIN sys_unit c ON c.UNITID = {0} AND s.unitsyscode LIKE c.unitsyscode || '%' WHERE s.ENABLE = 1) ", SqlInteger(unitid));
                        break;
                    case DataBaseType.SybaseAdaptiveServerEnterprise:
                        break;
                }
            }
            if (!string.IsNullOrEmpty(username))
            {
                // Both text filters are substring matches, e.g. username "li" matches "wangli";
                // each is appended with AND after the unit filter.
                sqlCondition += " and a.username like '%" + EscapeSql(username) + "%'";
            }
            if (!string.IsNullOrEmpty(userid))
            {
                sqlCondition += " and a.userid like '%" + EscapeSql(userid) + "%'";
            }
            // DISTINCT applies to the whole selected row, not only USERID; since no role columns
            // are selected, rows for one user that differ only in the joined role collapse into
            // one.
            strSql = string.Format(@"SELECT DISTINCT(a.USERID), a.username,a.MNEMONICS,a.USERCODE,a.UNITID,u.unitname,f.doginfo
                  FROM Sys_User a 
						  LEFT JOIN sys_unit u ON u.UNITID = a.UNITID                          
                          LEFT JOIN Sys_RoleUserRelation d ON a.USERID = d.USERID
                          LEFT JOIN SYS_ROLE e ON d.ROLEID = e.ROLEID AND e.ENABLE = 1 
                          left join sys_userextinfo f on f.userid = a.userid
                  WHERE a.ENABLE = 1 {0}", sqlCondition);
            // The page comes from Read with startRec and recNum, then the same text is wrapped as
            // a subquery aliased a so COUNT gives the total matching rows regardless of paging.
            result = dataOp.Read(strSql, startRec, recNum);

            //计算总的记录数
            strSql = string.Format(@"SELECT COUNT(a.USERID)
                  FROM ({0}) a", strSql);
            totalcount = dataOp.QueryScalar<int>(strSql);
            return result;
        }

        /// <summary>
        /// 根据角色ID查询用户情况
        /// </summary>
        /// <param name="roleid">角色Id</param>
        /// <param name="startRec">起始记录行</param>
        /// <param name="recNum">返回记录数</param>
        /// <param name="totalcount">满足条件的总记录数</param>
        /// <returns></returns>
        public static DataSet GetUserByRoleID(string roleid, int startRec, int recNum, ref int totalcount)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            DataSet result = new DataSet();
            // The inner joins to Sys_RoleUserRelation and SYS_ROLE keep only enabled users who
            // hold roleid; SYS_ROLE's ENABLE is not tested here, unlike in GetUser.
            string strSql = string.Format(@"SELECT a.*,b.UNITNAME,c.PERSONNAME,f.doginfo
                  FROM Sys_User a 
                          LEFT JOIN SYS_UNIT b ON a.UNITID = b.UNITID
                          LEFT JOIN SYS_PERSON c ON a.PERSONID = c.PERSONID AND a.UNITID = b.UNITID
                          JOIN Sys_RoleUserRelation d ON a.USERID = d.USERID
                          JOIN SYS_ROLE e ON d.ROLEID = e.ROLEID
                          left join sys_userextinfo f on f.userid = a.userid
                  WHERE a.ENABLE = 1 AND e.ROLEID = '{0}'", EscapeSql(roleid));
            result = dataOp.Read(strSql, startRec, recNum);

            //计算总的记录数
            strSql = string.Format(@"SELECT COUNT(a.USERID)
                  FROM ({0}) a", strSql);
            totalcount = dataOp.QueryScalar<int>(strSql);
            return result;
        }

        /// <summary>
        /// 更加用户Id查询用户信息
        /// </summary>
        /// <param name="userid">用户id</param>
        /// <returns>返回一个符合业务逻辑层设计的数据类型</returns>
        public static Data.SysManage.Sys_User GetUserByUserID(string userid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            Data.SysManage.Sys_User result = new GarveVik.Data.SysManage.Sys_User();
            string strSql = string.Format(@"SELECT a.*,b.UNITNAME,c.PERSONNAME
                  FROM Sys_User a 
                          LEFT JOIN SYS_UNIT b ON a.UNITID = b.UNITID
                          LEFT JOIN SYS_PERSON c ON a.PERSONID = c.PERSONID AND a.UNITID = b.UNITID
                  WHERE a.ENABLE = 1 AND a.USERID = '{0}'", EscapeSql(userid));
            result = dataOp.Read<Data.SysManage.Sys_User>(result._Sys_User.TableName, strSql);
            // Zero rows covers both a missing id and a disabled one, since the query filters
            // ENABLE = 1; either case throws instead of returning an empty dataset.
            if (result.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return result;
        }

        /// <summary>
        /// 根据unitid查询自动匹配单位下的用户
        /// </summary>
        /// <param name="startRec">起始记录行</param>
        /// <param name="recNum">返回的记录条数</param>
        /// <param name="totalcount">满足条件的总记录数</param>
        /// <param name="unitid">单位Id</param>
        /// <returns>返回一个符合业务逻辑层设计的数据类型</returns>
        public static DataSet GetUserForUnitid(int startRec, int recNum, ref int totalcount, string unitid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            DataSet result = new DataSet();
            string strSql = "";
            // Unlike GetUser, this matches only users whose UNITID equals the given unit, without
            // child units, and leaves out anyone holding the Administrator role.
            strSql = @"SELECT a.* FROM Sys_User a
                    WHERE a.ENABLE=1 AND a.UNITID=" + SqlInteger(unitid) + "AND a.userid NOT IN  (SELECT userid FROM Sys_RoleUserRelation WHERE roleid= 'Administrator')";
            result = dataOp.Read(strSql, startRec, recNum);
            //计算总的记录数
            strSql = string.Format(@"SELECT COUNT(a.USERID)
                  FROM ({0}) a", strSql);
            totalcount = dataOp.QueryScalar<int>(strSql);
            return result;
        }

        /// <summary>
        /// 保存用户（操作用户表、用户角色关系表、扩展信息表）
        /// </summary>
        /// <param name="druser">用户DataRow数据行</param>
        /// <param name="dtroleuser">角色关系用户DataTable表</param>
        /// <param name="dt">身份信息</param>
        /// <returns></returns>
        public static bool AddUser(Data.SysManage.Sys_User.Sys_UserRow druser, Data.SysManage.Sys_RoleUserRelation.Sys_RoleUserRelationDataTable dtroleuser, Data.SysManage.Sys_UserExtInfo.Sys_UserExtInfoDataTable dt)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            if (druser == null)
            {
                throw new Exception("不能保存空的数据行!");
            }
            string userID = druser["USERID"].ToString();
            //判断表中是否已经存在该用户，如果已经存在则不允许用户保存
            if (!ExistsUser(userID))
            {
                // The row's owning typed DataSet is what gets saved, so every changed row in it
                // goes to Update, not only druser; a row with no DataSet leaves ds null and the
                // transaction is ended with false without any statement.
                Data.SysManage.Sys_User ds = (Data.SysManage.Sys_User)druser.Table.DataSet;
                Data.SysManage.Sys_RoleUserRelation dsRoleUser = null;
                if (dtroleuser != null)
                    dsRoleUser = (Data.SysManage.Sys_RoleUserRelation)dtroleuser.DataSet;
                Data.SysManage.Sys_UserExtInfo dsUE = null;
                if (dt != null)
                    dsUE = (Data.SysManage.Sys_UserExtInfo)dt.DataSet;
                dataOp.BeginTransaction();
                bool result = false;
                if (ds != null)
                {
                    try
                    { //执行保存用户角色关系表
                        // Each later step is joined with &&, so once a step returns false the rest
                        // are skipped, e.g. a false from the user update means the role links are
                        // neither deleted nor inserted.
                        result = dataOp.Update<Data.SysManage.Sys_User>(ds);

                        // All existing role links for the user are removed before the dataset's
                        // rows are inserted, so the passed table becomes the full role list.
                        string strSql = string.Format(@"DELETE Sys_RoleUserRelation 
                              WHERE USERID = '{0}'", EscapeSql(userID));
                        result = result && dataOp.ExcuteCommand(strSql);
                        if (dsRoleUser != null)
                            result = result && dataOp.Update<Data.SysManage.Sys_RoleUserRelation>(dsRoleUser);
                        if (dsUE != null)
                            result = result && SaveAuthentication(dsUE);
                    }
                    catch (Exception ex)
                    {
                        // Any exception ends the transaction with false and is rethrown as a plain
                        // Exception carrying only the message; the original type and stack trace
                        // are not kept.
                        dataOp.EndTransaction(false);
                        throw new Exception(ex.Message);
                    }
                }
                dataOp.EndTransaction(result);
                return result;
            }
            else
            {
                // IsDel returns Enable as text: "0" marks a soft-deleted account, "1" an active
                // one; any other value returns false without an exception.
                string Enabled = IsDel(userID);
                if (Enabled == "0")
                    throw new Exception("该用户帐号已被伪删除，不允许添加相同的用户帐号");
                if (Enabled == "1")
                    throw new Exception("该用户帐号已经存在，不允许添加相同的用户帐号");
                return false;
            }
        }

        /// <summary>
        /// Returns the user's Enable column as text; DelUser sets it to 0, and AddUser reads it to
        /// tell a soft-deleted id from an active one.
        /// </summary>
        public static string IsDel(string userid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Format(@"select Enable from sys_user where userid='{0}'", EscapeSql(userid));
            return dataOp.QueryScalar(strSql);
        }

        /// <summary>
        /// 保存用户（操作用户表、用户角色关系表、扩展信息表）
        /// </summary>
        /// <param name="dsuser">用户dataset</param>
        /// <param name="dsRoleUser">角色关系dataset</param>
        /// <param name="ds">身份信息</param>
        /// <returns></returns>
        public static bool AddUser(Data.SysManage.Sys_User dsuser, Data.SysManage.Sys_RoleUserRelation dsRoleUser, Data.SysManage.Sys_UserExtInfo ds)
        {
            // Only the first user row is passed on; an empty table returns false before any
            // transaction starts, and null role or ext-info datasets become null tables so those
            // steps are skipped.
            if (dsuser._Sys_User.Rows.Count > 0)
            {
                return AddUser((Data.SysManage.Sys_User.Sys_UserRow)dsuser._Sys_User.Rows[0], dsRoleUser == null ? null : dsRoleUser._Sys_RoleUserRelation, ds == null ? null : ds._Sys_UserExtInfo);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改用户（操作用户表、用户角色关系表、扩展信息表）
        /// </summary>
        /// <param name="druser">用户DataRow数据行</param>
        /// <param name="dtroleuser">角色关系用户DataTable表</param>
        /// <param name="dt">身份信息</param>
        /// <returns></returns>
        public static bool ModiUser(Data.SysManage.Sys_User.Sys_UserRow druser, Data.SysManage.Sys_RoleUserRelation.Sys_RoleUserRelationDataTable dtroleuser, Data.SysManage.Sys_UserExtInfo.Sys_UserExtInfoDataTable dt)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            if (druser == null)
            {
                throw new Exception("不能保存空的数据行!");
            }
            // Unlike AddUser there is no existence check, so the update runs against whatever rows
            // the dataset holds.
            dataOp.BeginTransaction();
            Data.SysManage.Sys_User ds = (Data.SysManage.Sys_User)druser.Table.DataSet;
            Data.SysManage.Sys_RoleUserRelation dsRoleUser = null;
            Data.SysManage.Sys_UserExtInfo dsUE = null;
            if (dtroleuser != null)
                dsRoleUser = (Data.SysManage.Sys_RoleUserRelation)dtroleuser.DataSet;
            if (dt != null)
                dsUE = (Data.SysManage.Sys_UserExtInfo)dt.DataSet;
            // UNITNAME and PERSONNAME are the joined columns GetUserByUserID adds; they are
            // removed from the caller's table itself, so the dataset passed to Update holds only
            // Sys_User's own columns and the caller's schema changes too.
            if (ds._Sys_User.Columns.Contains("UNITNAME"))
            {
                ds._Sys_User.Columns.Remove("UNITNAME");
            }
            if (ds._Sys_User.Columns.Contains("PERSONNAME"))
            {
                ds._Sys_User.Columns.Remove("PERSONNAME");
            }
            bool result;
            try
            {
                result = dataOp.Update<Data.SysManage.Sys_User>(ds);
                // Role links are replaced only when a role table is given; with null the existing
                // links stay, whereas AddUser always deletes them.
                if (dsRoleUser != null)
                {
                    string strSql = string.Format(@"DELETE Sys_RoleUserRelation 
                          WHERE USERID = '{0}'", EscapeSql(druser["USERID"].ToString()));
                    result = result && dataOp.ExcuteCommand(strSql);
                    if (dsRoleUser != null)
                        result = result && dataOp.Update<Data.SysManage.Sys_RoleUserRelation>(dsRoleUser);
                }
            }
            catch (Exception ex)
            {
                dataOp.EndTransaction(false);
                throw new Exception(ex.Message);
            }
            // The ext-info save runs in its own try after the role step and only if every step
            // before it returned true.
            if (dsUE != null)
            {
                try
                {
                    result = result && SaveAuthentication(dsUE);

                }
                catch (Exception ex)
                {
                    dataOp.EndTransaction(false);
                    throw new Exception(ex.Message);
                }
            }
            dataOp.EndTransaction(result);
            return result;
        }

        /// <summary>
        /// 修改用户（操作用户表、用户角色关系表、扩展信息表）
        /// </summary>
        /// <param name="dsuser">用户dataset</param>
        /// <param name="dsRoleUser">角色关系dataset</param>
        /// <param name="ds">身份信息</param>
        /// <returns></returns>
        public static bool ModiUser(Data.SysManage.Sys_User dsuser, Data.SysManage.Sys_RoleUserRelation dsRoleUser, Data.SysManage.Sys_UserExtInfo ds)
        {
            if (dsuser._Sys_User.Rows.Count > 0)
            {
                return ModiUser((Data.SysManage.Sys_User.Sys_UserRow)dsuser._Sys_User.Rows[0], dsRoleUser == null ? null : dsRoleUser._Sys_RoleUserRelation, ds == null ? null : ds._Sys_UserExtInfo);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userid">用户Id</param>
        /// <returns></returns>
        public static bool DelUser(string userid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            // Deleting is a soft delete: the row stays with ENABLE = 0, which the login, lookup
            // and list queries filter out, while ExistsUser still finds it and IsDel then returns
            // "0".
            string strSql = string.Format(@"UPDATE Sys_User
                  SET ENABLE = 0
                  WHERE USERID = '{0}'", EscapeSql(userid));
            dataOp.BeginTransaction();
            bool result = dataOp.ExcuteCommand(strSql);
            dataOp.EndTransaction(result);
            return result;
        }


        /// <summary>
        /// 复制某一用户或角色的单位以及所拥有的涵数单位到另外的用户或角色上
        /// </summary>
        /// <param name="uType">单位还是用户</param>
        /// <param name="pType">功能涵数还是单位</param>
        /// <param name="selID">要设置的用户或角色id</param>
        /// <param name="selUnit">设置时原用户或角色当前所在的单位id</param>
        /// <param name="userID">表里关系表中相关的id(用户或角色)</param>
        /// <param name="unitID">表里关系表中相关的单位id</param>
        /// <returns></returns>
        public static bool CopyUserPower(string uType, string pType, string selID, string selUnit, string userID, string unitID)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Empty;
            string strSqlDel = string.Empty;
            // The table name is built from uType and pType, e.g. uType "user" with pType "unit"
            // gives sys_userUnitRelation, and any pType other than "unit" picks the FunctionUnit
            // table; the switch compares the lowercased name, so only the four listed tables are
            // handled.
            string sysTableName = "sys_" + uType + (pType == "unit" ? "Unit" : "FunctionUnit") + "Relation";
            bool result;

            switch (sysTableName.ToLower())
            {
                case "sys_userunitrelation":
                    // Unit links: the target selID loses its own unit links, then receives a copy
                    // of every unit linked to the source userID.
                    strSql = string.Format(@"insert into Sys_UserUnitRelation (userid,unitid)
                                            select '{0}' as userid , unitid from sys_userunitrelation where userid = '{1}'", EscapeSql(selID), EscapeSql(userID));
                    strSqlDel = string.Format(@"delete from Sys_UserUnitRelation where userid = '{0}'", EscapeSql(selID));
                    break;
                case "sys_userfunctionunitrelation":
                    // Function-unit links stay with user selID: its rows in unit unitID are copied
                    // into unit selUnit after selID's existing rows in selUnit are deleted.
                    strSql = string.Format(@"insert into Sys_UserFunctionUnitRelation (functionname,userid,unitid)
                                            select functionname,userid , '{0}' as unitid from Sys_UserFunctionUnitRelation where unitid = {1} and userid = '{2}'", EscapeSql(selUnit), SqlInteger(unitID), EscapeSql(selID));
                    strSqlDel = string.Format(@"delete from Sys_UserFunctionUnitRelation where unitid = '{0}' and userid = '{1}'", EscapeSql(selUnit), EscapeSql(selID));
                    break;
                case "sys_roleunitrelation":
                    // Same as the user unit case, with selID and userID as role ids.
                    strSql = string.Format(@"insert into Sys_RoleUnitRelation (roleid,unitid)
                                            select '{0}' as roleid , unitid from Sys_RoleUnitRelation where roleid = '{1}'", EscapeSql(selID), EscapeSql(userID));
                    strSqlDel = string.Format(@"delete from Sys_RoleUnitRelation where roleid = '{0}'", EscapeSql(selID));
                    break;
                case "sys_rolefunctionunitrelation":
                    // Same as the user function-unit case, with selID as a role id.
                    strSql = string.Format(@"insert into Sys_RoleFunctionUnitRelation (functionname,roleid,unitid)
                                            select functionname,roleid , '{0}' as unitid from Sys_RoleFunctionUnitRelation where unitid = {1} and roleid = '{2}'", EscapeSql(selUnit), SqlInteger(unitID), EscapeSql(selID));
                    strSqlDel = string.Format(@"delete from Sys_RoleFunctionUnitRelation where unitid = '{0}' and roleid = '{1}'", EscapeSql(selUnit), EscapeSql(selID));
                    break;
            }

            dataOp.BeginTransaction();
            result = dataOp.ExcuteCommand(strSqlDel);//这语句会影响多少行是不确定的,因为有可能目标用户或角色里没有此记录
            // &= does not short-circuit, so the insert runs even when the delete returned false,
            // and the transaction ends with false unless both returned true.
            result &= dataOp.ExcuteCommand(strSql);
            dataOp.EndTransaction(result);
            return result;
        }

        /// <summary>
        /// 自动登陆
        /// </summary>
        /// <param name="keyinfo"></param>
        /// <returns></returns>
        public static DataSet AutoLoginSys(string keyinfo, ref string UserRole, ref string UserPost)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            // The device value is passed through EncryptByDES before matching doginfo, unlike
            // GetAuthentication which matches keyinfo as given; the login unit comes from
            // loginunitid joined to sys_unit.
            string strSql = " select a.userid ,a.loginunitid , a.left01,b.unitname,b.isleaf from sys_userextinfo a join sys_unit b on a.loginunitid = b.unitid where doginfo = '" + EscapeSql(GarveVik.Base.Security.En_Decrypt.EncryptByDES(keyinfo)) + "'";
            DataSet ds = dataOp.Read<DataSet>("table1", strSql);
            if (ds != null)
            {
                try
                {
                    // Only the first match is used; when the query finds nothing, Rows[0] throws
                    // and the catch returns null, which also happens on any failure while reading
                    // roles.
                    DataRow dr = ds.Tables[0].Rows[0];
                    strSql = @"select ROLEID from Sys_RoleUserRelation WHERE userid='" + EscapeSql(dr["userid"].ToString()) + @"'";
                    DataSet dsIds = dataOp.Read(strSql);

                    if (dsIds != null)
                    {
                        foreach (DataRow drId in dsIds.Tables[0].Rows)
                        {
                            // UserRole and UserPost are built as in UserValidate: UserRole keeps
                            // its trailing comma and UserPost has it trimmed.
                            UserRole += drId["ROLEID"].ToString() + ",";
                        }
                    }
                    strSql = @"select a.roleid from Sys_FlowFunctionRole a left join sys_funroleuserrelation b on a.roleid=b.roleid where b.userid='" + EscapeSql(dr["userid"].ToString()) + @"'";
                    dsIds = dataOp.Read(strSql);
                    if (dsIds != null)
                    {
                        foreach (DataRow drId in dsIds.Tables[0].Rows)
                        {
                            UserPost += drId["roleid"].ToString() + ",";
                        }
                    }
                    UserPost = UserPost.TrimEnd(',');
                }
                catch
                {
                    return null;
                }
            }
            return ds;
        }

        /// <summary>
        /// 保存身份认证
        /// </summary>
        /// <param name="sys_UserExtInfo"></param>
        /// <returns></returns>
        public static bool SaveAuthentication(Data.SysManage.Sys_UserExtInfo sys_UserExtInfo)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            bool result = false;
            // Only the first row is checked for device reuse, though the whole dataset is updated;
            // an empty table throws at Rows[0].
            Data.SysManage.Sys_UserExtInfo.Sys_UserExtInfoRow dr = (Data.SysManage.Sys_UserExtInfo.Sys_UserExtInfoRow)sys_UserExtInfo._Sys_UserExtInfo.Rows[0];
            if (!string.IsNullOrEmpty(dr.DogInfo))
            {
                // For an added row a null userid is passed, so any existing row with the same
                // DogInfo counts as a conflict; for other states the user's own row is excluded,
                // e.g. u1 re-saving its own device passes, while u2 saving u1's device throws.
                if (ValidateAuthentication((dr.RowState == DataRowState.Added ? null : dr.UserID), dr.DogInfo))
                    throw new Exception("同一个身份认证设备不能给多个用户使用,请插入新的身份认证设备!");
            }
            dataOp.BeginTransaction();
            result = dataOp.Update<Data.SysManage.Sys_UserExtInfo>(sys_UserExtInfo);
            dataOp.EndTransaction(result);
            return result;
        }

        /// <summary>
        /// 获取身份认证
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <param name="keyinfo">身份认证加密码</param>
        /// <returns></returns>
        public static Data.SysManage.Sys_UserExtInfo GetAuthentication(string userid, string keyinfo)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            Data.SysManage.Sys_UserExtInfo sys_UserExtInfo = new Data.SysManage.Sys_UserExtInfo();
            string strSql = string.Empty;
            // Both filters are optional; with userid and keyinfo empty the query returns every row
            // of sys_userextinfo.
            if (!string.IsNullOrEmpty(userid))
                strSql = "  and userid = '" + EscapeSql(userid) + "'";

            if (!string.IsNullOrEmpty(keyinfo))
                strSql = strSql + " and doginfo = '" + EscapeSql(keyinfo) + "'";
            sys_UserExtInfo = dataOp.Read<Data.SysManage.Sys_UserExtInfo>(sys_UserExtInfo._Sys_UserExtInfo.TableName, " select * from sys_userextinfo where 1=1 " + strSql);

            return sys_UserExtInfo;
        }

        /// <summary>
        /// 验证同一个身份认证设备不能给多个用户使用
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="keyinfo"></param>
        /// <returns></returns>
        public static bool ValidateAuthentication(string userid, string keyinfo)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Empty;
            if (!string.IsNullOrEmpty(userid))
                strSql = "  and userid != '" + EscapeSql(userid) + "'";

            if (!string.IsNullOrEmpty(keyinfo))
                strSql = strSql + " and doginfo = '" + EscapeSql(keyinfo) + "'";
            // Returns true when some row other than userid's has this doginfo; with userid empty
            // every row counts, and with keyinfo empty any row for another user makes it true.
            // SaveAuthentication calls it only for a non-empty DogInfo.
            string UserId = dataOp.QueryScalar(" select userid from sys_userextinfo where 1=1 " + strSql);
            if (!string.IsNullOrEmpty(UserId))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Same quote doubling as the copy in FunroleUserRelationMethod: O'Hara becomes
            // O''Hara, and null is returned as null.
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// 将数字型的ID转换为SQL中使用的整数文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlInteger(string value)
        {
            long number;
            // Used for every unit id placed in SQL without quotes; " 12 " becomes 12, and text
            // such as 12a, 1.5 or an empty value throws before that statement is built.
            if (value == null || !long.TryParse(value.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
                throw new Exception("单位ID格式不正确!");
            return number.ToString(CultureInfo.InvariantCulture);
        }


    }
}
