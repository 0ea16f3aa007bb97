/*
 * Lists, looks up, recodes and soft-deletes person records in Sys_Person through the global
 * database operator, joining departments, units, code tables and ast_person as each query needs.
 * List queries pass a start record and record count to Read for paging. Two GetPersonInfo
 * overloads also run a separate count with the same filter into totalcount. Deletion sets ENABLE
 * to 0; such rows can then be listed by GetDelPerson, restored to ENABLE 1 or removed for good
 * with DELETE. Ids given as text pass through ToNumericLiteral or ToNumericList, which parse them
 * as numbers and write them back in invariant form before they enter the SQL.
 */
using System;
using System.Globalization;
using GarveVik.Base.DbLink;
using System.Data;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// 人名类处理类
    /// </summary>
    public class PersonMethod
    {
        /// <summary>
        /// 根据部门获取相应的人
        /// </summary>
        /// <param name="deptid">部门ID</param>
        /// <param name="isself">是否是自己</param>
        /// <param name="startRec">开始页</param>
        /// <param name="recNum">页的记录数</param>
        /// <returns></returns>
        public static DataSet GetPersonInfoForDept(decimal deptid, bool isself, int startRec, int recNum)
        {
            #region 获取数据库链接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置
            string sqlcmd = string.Empty;
            DataSet ds = new DataSet();
            // When isself is true the department id must match exactly; otherwise it is used as a
            // text prefix, e.g. 1203 gives LIKE '1203%', which also matches 120301. The condition
            // sits in the inner JOIN's ON clause, where it filters rows just as it would in WHERE.
            string deptcondition = "AND a.DEPTID " + (isself ? " = " + deptid : " LIKE '" + deptid + "%'");
            sqlcmd = string.Format(@"SELECT a.*,b.DEPTNAME
                  FROM Sys_Person a
                          JOIN SYS_DEPT b
                            ON a.DEPTID = b.DEPTID {0}
                  WHERE a.ENABLE = 1 AND b.ENABLE = 1",
                  deptcondition);

            // Read is given the start record and record count for paging; no total is computed in
            // this method.
            ds = dbOperator.Read(sqlcmd, startRec, recNum);
            #endregion

            return ds;
        }

        /// <summary>
        /// 获取所有人信息
        /// </summary>
        /// <param name="startRec">开始页</param>
        /// <param name="recNum">页的记录数</param>
        /// <returns></returns>
        public static DataSet GetPersonInfo(string unitid, string deptid, int startRec, int recNum)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            DataSet ds = new DataSet();

            string condition = string.Empty;
            // Each filter is optional; with neither unit nor department, all enabled persons in
            // enabled units and departments are listed.
            if (!string.IsNullOrEmpty(unitid))
            {
                condition += "AND a.UNITID = " + ToNumericLiteral(unitid);
            }
            if (!string.IsNullOrEmpty(deptid))
            {
                condition += "AND a.DEPTID = " + ToNumericLiteral(deptid);
            }

            // The position, level and ast_person joins are LEFT joins, so persons without those
            // records still appear, with nulls in those columns. Ordering by PERSONUSERCODE gives
            // the pages a fixed order.
            sqlcmd = string.Format(@"SELECT a.*,c.DEPTNAME,d.PERSONPOSITIONNAME,e.PERSONLEVELNAME,p.mobilephone,p.virtualphone,p.officephone,p.Left01
                  FROM Sys_Person a
                          JOIN SYS_UNIT b
                             ON a.UNITID = b.UNITID AND b.ENABLE = 1
                          JOIN SYS_DEPT c
                            ON a.UNITID = b.UNITID AND a.DEPTID = c.DEPTID AND c.ENABLE = 1
                          LEFT JOIN SYS_CODE_PERSONPOSITION d
                                    ON a.PERSONPOSITIONID = d.PERSONPOSITIONCODE
                          LEFT JOIN SYS_CODE_PERSONLEVEL e
                                    ON a.PERSONLEVEL = e.PERSONLEVELID
                          left join ast_person p 
                                    on a.personid=p.astpersonid
                  WHERE a.ENABLE = 1 {0} 
                  ORDER BY a.PERSONUSERCODE",
                condition);

            ds = dbOperator.Read(sqlcmd, startRec, recNum);
            #endregion

            return ds;
        }

        /// <summary>
        /// 获取所有人信息(含记录数)
        /// </summary>
        /// <param name="startRec">开始页</param>
        /// <param name="recNum">页的记录数</param>
        /// <param name="totalcount">总记录数</param>
        /// <returns></returns>
        public static DataSet GetPersonInfo(string unitid, string deptid, int startRec, int recNum, out int totalcount)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            // The out parameter gets 0 at once and is overwritten by the count query below.
            totalcount = 0;
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            DataSet ds = new DataSet();

            string condition = string.Empty;
            if (!string.IsNullOrEmpty(unitid))
            {
                // unitid is replaced with its normalised literal because it is used twice: in the
                // outer filter and in the {1} sub-query that counts cards. With no unit, that
                // sub-query compares unitid with itself and so takes every unit.
                unitid = ToNumericLiteral(unitid);
                condition += "AND a.UNITID = " + unitid;
            }
            if (!string.IsNullOrEmpty(deptid))
            {
                condition += "AND a.DEPTID = " + ToNumericLiteral(deptid);
            }

            // astnum is 1 when the person has at least one ast_cardmain row. A person with no
            // cards gets null from the LEFT JOIN, and the CASE has no branch for null, so astnum
            // is null rather than 0.
            sqlcmd = string.Format(@"SELECT a.*,c.DEPTNAME,p.mobilephone,p.virtualphone,p.officephone,p.Left01,p.left06,p.left03,(case when d.astnum > 0 then 1 when  d.astnum  = 0 then 0 end) as astnum
                  FROM Sys_Person a
                          JOIN SYS_UNIT b
                             ON a.UNITID = b.UNITID AND b.ENABLE = 1
                          JOIN SYS_DEPT c
                            ON a.DEPTID = c.DEPTID AND c.ENABLE = 1                          
                          left join ast_person p 
                                    on a.personid=p.astpersonid
						  left join (
					select  count(d.personid) as astnum,d.personid from ast_cardmain d where d.personid in ( select personid from sys_person where unitid = {1}) group by d.personid) d
					on a.personid = d.personid
                  WHERE a.ENABLE = 1 {0} 
                  ORDER BY a.PERSONUSERCODE",
                condition, string.IsNullOrEmpty(unitid) ? "unitid" : unitid);

            ds = dbOperator.Read(sqlcmd, startRec, recNum);
            // The total counts enabled Sys_Person rows with the same unit and department filter,
            // without the joins of the page query, and covers all pages rather than only the one
            // read.
            sqlcmd = string.Format(@"select count(personid) from sys_person a where a.enable=1 {0}",
                condition);
            totalcount = dbOperator.QueryScalar<int>(sqlcmd);
            #endregion

            return ds;
        }
        /// <summary>
        /// Same as the previous overload, with an optional substring filter on the person name
        /// added to both the page query and the count.
        /// </summary>
        public static DataSet GetPersonInfo(string unitid, string deptid,string personname, int startRec, int recNum, out int totalcount)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            totalcount = 0;
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            DataSet ds = new DataSet();

            string condition = string.Empty;
            if (!string.IsNullOrEmpty(unitid))
            {
                // The value is normalised here because it also fills the {1} sub-query below;
                // with no unit, that sub-query compares unitid with itself.
                unitid = ToNumericLiteral(unitid);
                condition += "AND a.UNITID = " + unitid;
            }
            if (!string.IsNullOrEmpty(deptid))
            {
                condition += "AND a.DEPTID = " + ToNumericLiteral(deptid);
            }
            if (!string.IsNullOrEmpty(personname))
            {
                // Single quotes in the name are doubled before it goes into the LIKE pattern, e.g.
                // O'Neil gives '%O''Neil%'.
                condition += "AND a.personname like '%" + personname.Replace("'", "''") + "%' ";
            }

            sqlcmd = string.Format(@"SELECT a.*,c.DEPTNAME,p.mobilephone,p.virtualphone,p.officephone,p.Left01,p.left06,p.left03,(case when d.astnum > 0 then 1 when  d.astnum  = 0 then 0 end) as astnum
                  FROM Sys_Person a
                          JOIN SYS_UNIT b
                             ON a.UNITID = b.UNITID AND b.ENABLE = 1
                          JOIN SYS_DEPT c
                            ON a.DEPTID = c.DEPTID AND c.ENABLE = 1                          
                          left join ast_person p 
                                    on a.personid=p.astpersonid
						  left join (
					select  count(d.personid) as astnum,d.personid from ast_cardmain d where d.personid in ( select personid from sys_person where unitid = {1}) group by d.personid) d
					on a.personid = d.personid
                  WHERE a.ENABLE = 1 {0} 
                  ORDER BY a.PERSONUSERCODE",
                condition, string.IsNullOrEmpty(unitid) ? "unitid" : unitid);

            ds = dbOperator.Read(sqlcmd, startRec, recNum);
            sqlcmd = string.Format(@"select count(personid) from sys_person a where a.enable=1 {0}",
                condition);
            totalcount = dbOperator.QueryScalar<int>(sqlcmd);
            #endregion

            return ds;
        }


        /// <summary>
        /// 获取人名信息
        /// </summary>
        /// <param name="personid">人名ID</param>
        /// <returns></returns>
        public static Sys_Person GetPerson(string personid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            Sys_Person ds = new Sys_Person();
            // The id is parsed as a number first, so text such as "7 " becomes 7, and anything
            // non-numeric throws ArgumentException before the query.
            sqlcmd = string.Format(@"SELECT a.* FROM Sys_Person a
                  WHERE a.PERSONID = {0} AND a.ENABLE = 1",
                  ToNumericLiteral(personid));
            ds = dbOperator.Read<Sys_Person>("Sys_Person", sqlcmd);
            #endregion

            // A missing or disabled person raises an exception instead of returning an empty
            // dataset.
            if (ds._Sys_Person.Rows.Count <= 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return ds;
        }

        /// <summary>
        /// 获取人名称
        /// </summary>
        /// <param name="personid"></param>
        /// <returns></returns>
        public static string GetPersonName(decimal personid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库查询
            string sqlcmd = string.Empty;
            // The F0 format writes the decimal id with no fraction digits, e.g. 15.0 becomes 15
            // and 15.6 becomes 16.
            sqlcmd = string.Format(@"select personname from Sys_Person where personid = {0:F0} and enable = 1",personid);
            string personname = dbOperator.QueryScalar(sqlcmd);
            #endregion

            return personname;
        }

        /// <summary>
        /// 根据sql 语句获取用户信息
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="startRec"></param>
        /// <param name="RecNum"></param>
        /// <returns></returns>
        public static DataSet GetPersonBySql(string[] sql, int startRec, int RecNum, ref int nTotalCount)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库查询
            DataSet dstData = new DataSet();

            switch (DataBaseVar.GlobalDataBaseType)
            {
                case DataBaseType.SybaseAdaptiveServerEnterprise:
                    break;
                case DataBaseType.MicrosoftSQLServer:
                    break;
                case DataBaseType.Oracle:
                    // For Oracle every '+' in both statements is replaced by the || concatenation
                    // operator. The array is changed in place, so the caller sees the rewritten
                    // text.
                    sql[0] = sql[0].Replace("+", "||");
                    sql[1] = sql[1].Replace("+", "||");
                    break;
                case DataBaseType.Access:
                    break;
                default:
                    break;
            }

            // sql[0] is read with paging, and sql[1] must return a single integer, which is
            // written back through nTotalCount.
            dstData = dbOperator.Read(sql[0], startRec, RecNum);
            nTotalCount = dbOperator.QueryScalar<int>(sql[1]);
            #endregion

            return dstData;
        }

        /// <summary>
        /// 删除人名，只是不显示而已
        /// </summary>
        /// <param name="personid">人名ID</param>
        /// <returns></returns>
        public static bool DeletePerson(decimal personid)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置 先判断其是否已被使用
            string sqlcmd = string.Empty;
            switch (DataBaseVar.GlobalDataBaseType)
            {
                case DataBaseType.SybaseAdaptiveServerEnterprise:
                    break;
                case DataBaseType.MicrosoftSQLServer:
                    // The SQL Server check unions at most one person match and one manager match
                    // from V_AST_CARDINFO_Q, so the count is 0, 1 or 2. UNION merges the two into
                    // one row when both return the same id.
                    sqlcmd = string.Format(@"SELECT COUNT(*) FROM (
                                    (SELECT TOP 1 e.PERSONID FROM V_AST_CARDINFO_Q e WHERE e.PERSONID = {0})
                                    UNION
                                    (SELECT TOP 1 f.MANAGERID FROM V_AST_CARDINFO_Q f WHERE f.MANAGERID = {0})
                                  ) AS a",
                                  personid);
                    break;
                case DataBaseType.Oracle:
                    // The Oracle form adds two counts, each capped at one row by rownum, giving 0
                    // to 2. It selects that sum from AST_CFGAPPLYITEM with DISTINCT so the
                    // identical rows collapse to one value.
                    sqlcmd = string.Format(@"SELECT DISTINCT(                                   
                                    (SELECT COUNT(e.PERSONID) FROM V_AST_CARDINFO_Q e WHERE e.PERSONID = {0} and rownum <=1)
                                    +
                                    (SELECT COUNT(f.MANAGERID) FROM V_AST_CARDINFO_Q f WHERE f.MANAGERID = {0} and rownum <=1)
                                    ) AS a
                                  FROM AST_CFGAPPLYITEM",
                                  personid);
                    break;
                case DataBaseType.Access:
                    break;
            }

            int count = dbOperator.QueryScalar<int>(sqlcmd);

            // A person referenced on any card, as owner or as manager, is left unchanged and false
            // is returned.
            if (count > 0)
            {
                return false;
            }

            #endregion

            #region  数据库设置 再删除其
            // The usage check above runs outside the transaction; only this soft delete, which
            // sets ENABLE to 0, is inside it.
            sqlcmd = string.Format(@"UPDATE Sys_Person
                  SET ENABLE = 0 
                  WHERE PERSONID = {0:F0}",
                  personid);
            dbOperator.BeginTransaction();
            bool result = dbOperator.ExcuteCommand(sqlcmd);
            dbOperator.EndTransaction(result);
            #endregion

            return result;
        }

        /// <summary>
        /// 批量调整编码
        /// </summary>
        /// <param name="personIDs">personIDs</param>
        /// <param name="personCodes">personCodes</param>
        /// <returns></returns>
        public static bool AdjustMultiPersonCode(string personIDs, string personCodes,decimal unitID)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion


            #region 取数据
            Sys_Person ds = new Sys_Person();
            string sqlcmd = string.Empty;

            // Only persons of the given unit are loaded, so every id in the list must belong to
            // unitID for the lookup below to find a row.
            sqlcmd = string.Format(@"SELECT * FROM Sys_Person WHERE PERSONID in ({0}) AND unitid = {1}",
                ToNumericList(personIDs),unitID);
            ds = dbOperator.Read<Sys_Person>("Sys_Person", sqlcmd);
            #endregion

            #region 数据赋值
            Sys_Person.Sys_PersonRow datarow = null;
            // personIDs and personCodes are parallel comma lists: the i-th id gets the i-th code.
            // For example, "11,12" with "A01,A02" gives person 11 code A01 and person 12 code A02.
            // The code list must have at least as many entries as the id list.
            string[] AryIDs = personIDs.Split(',');
            string[] AryCodes = personCodes.Split(',');
            for (int i = 0; i < AryIDs.Length; i++)
            {
                // The lookup key comes from int.Parse, so ids must be plain integers here even
                // though the query accepted decimal literals.
                datarow = ds._Sys_Person.FindByPersonID(int.Parse(AryIDs[i]));
                datarow.BeginEdit();
                datarow.PersonUserCode = AryCodes[i];
                datarow.EndEdit();
            }
            dbOperator.BeginTransaction();
            // All edited rows are written by one Update inside a single transaction.
            bool result = dbOperator.Update<Sys_Person>(ds);
            dbOperator.EndTransaction(result);
            #endregion

            return result;
        }

        /// <summary>
        /// 获取人名岗位信息
        /// </summary>
        /// <returns></returns>
        public static Sys_CodeTable GetPersonPosition()
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            Sys_CodeTable ds = new Sys_CodeTable();
            // Only system entries (issys=1) of this fixed code type are read, and only their code
            // and codename columns.
            sqlcmd = string.Format(@"select code,codename from sys_codetable 
                  WHERE ENABLE = 1 and issys=1 and codetype='人员岗位'");
            ds = dbOperator.Read<Sys_CodeTable>(ds._Sys_CodeTable.TableName, sqlcmd);
            #endregion

            return ds;
        }

        /// <summary>
        /// 获取人名级别信息
        /// </summary>
        /// <returns></returns>
        public static Sys_CodeTable GetPersonLevel()
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            Sys_CodeTable ds = new Sys_CodeTable();
            // Same as GetPersonPosition, but with a different fixed code type.
            sqlcmd = string.Format(@"select code,codename from sys_codetable 
                  WHERE ENABLE = 1 and issys=1 and codetype='人员级别'");
            ds = dbOperator.Read<Sys_CodeTable>(ds._Sys_CodeTable.TableName, sqlcmd);
            #endregion

            return ds;
        }

        /// <summary>
        /// 获取用户账号
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="deptids"></param>
        /// <returns></returns>
        public static DataSet GetPersonUser(string unit, string deptids)
        {
            // A unit is required, so the later check on unit always passes and only the department
            // list is optional.
            if (string.IsNullOrEmpty(unit))
                throw new Exception("请选择单位!");
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string condition = string.Empty;

            if (!string.IsNullOrEmpty(unit))
                condition = " and a.unitid = " + ToNumericLiteral(unit);
            if (!string.IsNullOrEmpty(deptids))
                condition = condition + " and a.deptid in (" + ToNumericList(deptids) + ")";
            string sqlcmd = string.Empty;

            // The b.left01 != '' test in WHERE drops persons with no ast_person row, since their
            // left01 is null and the comparison is not true.
            sqlcmd = string.Format(@"select b.left01 from sys_person a 
                                            left join ast_person b on a.personid = b.astpersonid where a.enable=1 and b.left01 != '' {0}", condition);

            DataSet ds = dbOperator.Read(sqlcmd);
            #endregion

            return ds;

        }

        /// <summary>
        /// 获取删除的人名信息
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public static DataSet GetDelPerson(string unitid, string deptid)
        {
            if (unitid == null || unitid == "")
            {
                throw new Exception("发生网络错误，单位为空!");
            }
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 读数据库
            string sqlcmd = string.Empty;
            DataSet ds = new DataSet();

            string condition = string.Empty;
            if (!string.IsNullOrEmpty(unitid))
            {
                condition += "AND a.UNITID = " + ToNumericLiteral(unitid);
            }
            if (!string.IsNullOrEmpty(deptid))
            {
                condition += "AND a.DEPTID = " + ToNumericLiteral(deptid);
            }

            // Lists rows with ENABLE = 0. isres counts enabled persons in the same department with
            // the same PERSONUSERCODE, and isdel counts enabled Ast_ChangeMain rows naming the
            // person as old or new person. Both are plain counts, 0 when nothing matches.
            sqlcmd = string.Format(@"SELECT a.*,c.DEPTNAME,(select count(*) from Sys_Person where personusercode=a.personusercode and deptid=a.deptid and ENABLE=1) as isres,(select count(*) from Ast_ChangeMain where ENABLE=1 and (oldpersonid=a.personid or newpersonid=a.personid )) as isdel                
                  FROM Sys_Person a JOIN SYS_DEPT c
                            ON a.DEPTID = c.DEPTID AND c.ENABLE = 1
                  WHERE a.ENABLE = 0 {0} 
                  ORDER BY a.PERSONUSERCODE",
                condition);

            // Unlike GetPersonInfo, this read is not paged.
            ds = dbOperator.Read(sqlcmd);
            #endregion

            return ds;
        }

        /// <summary>
        /// 删除人名信息
        /// </summary>
        /// <param name="personids">人名ID集合，由逗号分割</param>
        /// <returns></returns>
        public static bool ThoroughDeletePerson(string personids)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置
            string sqlcmd = "";
            bool result = true;
            // All purges share one transaction. Once a command fails, && skips the remaining
            // commands and the transaction ends with false; a malformed id rolls it back.
            dbOperator.BeginTransaction();
            // An empty personids gives one empty item, which ToNumericLiteral rejects, so the
            // transaction ends with false and the error is rethrown. For example, "3,5" runs two
            // DELETE statements.
            string[] aryPerson = personids.Split(',');
            try
            {
                foreach (string personid in aryPerson)
                {
                    sqlcmd = string.Format(@"DELETE Sys_Person WHERE PERSONID ={0}", ToNumericLiteral(personid));
                    result = result && dbOperator.ExcuteCommand(sqlcmd);
                }
            }
            catch
            {
                dbOperator.EndTransaction(false);
                throw;
            }
            dbOperator.EndTransaction(result);
            #endregion

            return result;
        }

        /// <summary>
        /// 恢复已删除的人员数据
        /// </summary>
        /// <param name="personids"></param>
        /// <returns></returns>
        public static bool RestorePerson(string personids)
        {
            #region 获取数据库连接
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            #endregion

            #region 数据库设置
            string sqlcmd = "";
            bool result = true;
            // All restores share one transaction. After the first failure the remaining updates
            // are skipped and none are kept; a malformed id rolls it back.
            dbOperator.BeginTransaction();
            string[] aryPerson = personids.Split(',');
            try
            {
                foreach (string personid in aryPerson)
                {
                    // Each id is restored by setting ENABLE back to 1, which makes the row visible
                    // again to the enabled-only queries above.
                    sqlcmd = string.Format(@"UPDATE Sys_Person SET ENABLE = 1 WHERE PERSONID ={0}", ToNumericLiteral(personid));
                    result = result && dbOperator.ExcuteCommand(sqlcmd);
                }
            }
            catch
            {
                dbOperator.EndTransaction(false);
                throw;
            }
            dbOperator.EndTransaction(result);
            #endregion

            return result;
        }

        /// <summary>
        /// 将编号转换为数值字面量
        /// </summary>
        /// <param name="value">编号</param>
        /// <returns></returns>
        private static string ToNumericLiteral(string value)
        {
            decimal number;
            // Integer plus AllowDecimalPoint accepts surrounding spaces, a leading sign and a
            // decimal point, but no thousands separators or exponent; null or any other text
            // throws. The invariant output keeps the parsed scale, e.g. " 0042 " gives 42 and
            // "12.50" gives 12.50.
            if (!decimal.TryParse(value, NumberStyles.Integer | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("编号格式不正确!");
            }
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 将逗号分割的编号集合转换为数值字面量列表
        /// </summary>
        /// <param name="values">编号集合</param>
        /// <returns></returns>
        private static string ToNumericList(string values)
        {
            // Each comma-separated item is converted on its own, so "3, 5" gives 3,5, and an empty
            // item, as in "3,,5", throws.
            string[] items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = ToNumericLiteral(items[i]);
            }
            return string.Join(",", items);
        }
    }
}
