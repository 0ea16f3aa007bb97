/*
 * Reads and maintains the Sys_Unit organisation tree and the Sys_RegInfo registration table by
 * building SQL text and running it through the IDbOperator that each method fetches from
 * DataBaseVar.GetGlobalDbOperator. Units are linked two ways: fatherunitid points at the parent,
 * and UNITSYSCODE is a prefix code, so LIKE 'code%' selects a unit together with all of its
 * descendants. UnitLevel 1 marks the top units that FindFinaUnitInfoByUnitId climbs to, and
 * GetPMPUnit and GetSameOrUpLevelUnitByUnitID use that ancestor's code to bound their searches.
 * Several queries branch on DataBaseVar.GlobalDataBaseType to use SQL Server syntax (TOP, + for
 * concatenation, alias = expression) or Oracle syntax (ROWNUM, ||, expression as alias). Paged
 * readers pass a start and a size to op.Read and run a second count query over the same filter to
 * fill nTotalCount.
 */
#region using

using System;
using System.Data;
using System.Globalization;
using GarveVik.Data.SysManage;
using GarveVik.Base.DbLink;
using GarveVik.Base.Security;

#endregion

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Has only static methods and no fields, so nothing is kept between calls here; each call
    /// works against the database through the operator it fetches.
    /// </summary>
    public class UnitMethod
    {     

        #region 获取管理下的中尉工程子公司单位信息
        /// <summary>
        /// 获取管理下的中尉工程子公司单位信息
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <param name="start">开始记录</param>
        /// <param name="limit">每页显示</param>
        /// <param name="nTotalCount">输出总记录数</param>
        /// <returns>管理下的中尉工程子公司单位信息</returns>
        public static Sys_Unit GetPMPUnit(string userid,string start,string limit,ref int nTotalCount)
        {

            // Goes from the user to the user's unit, then to its level-1 ancestor, then lists
            // every enabled unit whose code starts with that ancestor's code, one page at a time.
            // Example: if the ancestor's code is 001, the units coded 001, 001003 and 001003002
            // all match.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            Sys_Unit dsUnit = new Sys_Unit();
            // userid goes inside a quoted literal, so any single quotes in it are doubled first.
            string sqlText = string.Format("SELECT UnitID FROM Sys_User WHERE UserID = '{0}'", EscapeSqlValue(userid));
            decimal unitid = op.QueryScalar<decimal>(sqlText);
            // FindFinaUnitInfoByUnitId throws when the unit is missing or the parent chain ends
            // before a level-1 unit, and this method then throws too.
            Sys_Unit.Sys_UnitRow row = FindFinaUnitInfoByUnitId(unitid); 
            //根据单位ID，获取该单位的单位类别码
            sqlText = string.Format(@"SELECT UNITSYSCODE 
                       FROM Sys_Unit 
                       WHERE UNITID = {0:F0} AND ENABLE = 1", row.UnitID);
            // Trim drops padding around the stored code; trailing spaces would otherwise become
            // part of the prefix and the LIKE below would miss the longer child codes.
            string sysCode = op.QueryScalar(sqlText).Trim();

            //获取管理下的单位信息的SQL
            sqlText = string.Format(@"SELECT * 
                  FROM Sys_Unit
                  WHERE UNITSYSCODE LIKE '{0}%' AND ENABLE = 1", sysCode);

            // start and limit arrive as strings; Convert.ToInt32 turns null into 0 and throws
            // FormatException on text that is not a whole number.
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText,Convert.ToInt32(start),Convert.ToInt32(limit));

            // The count wraps the same unpaged query as a derived table, so nTotalCount is the
            // number of all matching units while dsUnit holds only the requested page.
            nTotalCount = op.QueryScalar<Int32>("select count(tab.unitid) from ("+sqlText+") as tab");

            return dsUnit;
        }
        #endregion

        #region 获取单位自身及其以下的下属单位信息
        /// <summary>
        /// 获取单位信息
        /// </summary>
        /// <param name="condition">条件语句</param>
        /// <param name="unitid">单位ID</param>
        /// <returns>单位信息</returns>
        public static Sys_Unit GetUnitSlefAndChildren(string condition, decimal unitid)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            Sys_Unit dsUnit = new Sys_Unit();
            string sqlText = string.Empty;

            //根据单位ID，获取该单位的单位类别码
            sqlText = string.Format(@"SELECT UNITSYSCODE 
                  FROM Sys_Unit 
                  WHERE UNITID = {0:F0} AND ENABLE = 1", unitid);
            // The code read here is used as a LIKE prefix in the next query, which then matches
            // this unit's own code and every longer code that starts with it, i.e. the unit and
            // all its descendants.
            string sysCode = op.QueryScalar(sqlText).Trim();

            //根据单位类别码和审查条件、有效条件语句，获取本单位及其下的单位信息
            sqlText = string.Format(@"SELECT * 
                  FROM Sys_Unit
                  WHERE UNITSYSCODE LIKE '{0}%' AND ENABLE = 1 {1}
                  ORDER BY SEQUENCE", sysCode, condition);

            // condition is inserted after ENABLE = 1 exactly as given, so callers pass either an
            // empty string or text that begins with AND; rows come back ordered by SEQUENCE and
            // are not paged.
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText);

            return dsUnit;
        }
        #endregion

        #region 获取下属直接单位信息
        /// <summary>
        /// 获取下属直接单位信息
        /// </summary>
        /// <param name="fatherunitid">父类单位id</param>
        /// <returns>下属直接单位信息</returns>
        public static Sys_Unit GetUnitChildren(decimal fatherunitid)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;
            Sys_Unit dsUnit = new Sys_Unit();
            // -99 asks for the top of the tree: units whose fatherunitid is 0 or null.
            if (fatherunitid == -99)
            {
                // The left join keeps units that have no ast_unit row; for them unittype is null.
                sqlText = @"select a.* ,b.unittype from Sys_Unit a left join ast_unit b on a.unitid = b.astunitid where (a.fatherunitid =0 or  a.fatherunitid is null) AND a.ENABLE = 1 order by a.SEQUENCE";
            }
            else
            {
                // Any other id returns only direct children, not deeper descendants. F0 writes the
                // decimal with no fraction digits, so 15m becomes 15.
                sqlText = @"select a.* ,b.unittype from Sys_Unit a left join ast_unit b on a.unitid = b.astunitid where a.fatherunitid =" + fatherunitid.ToString("F0") + " AND a.ENABLE = 1 " + " order by a.SEQUENCE";
            }

            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText);
            return dsUnit;
        }
        #endregion

        #region 通过单位名称检查单位使用的用户数是否超出当前的注册信息
        /// <summary>
        /// 通过单位名称检查单位使用的用户数是否超出当前的注册信息
        /// </summary>
        /// <returns></returns>
        public static string GetSysRegInfo()
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            //获取单位名称
            string sqlText = "select UintName from Sys_RegInfo where UintName ='" + EscapeSqlValue(SoftReg.GetUnitLimitedPara()) + "'";
            // Looks for a registration row under the unit name that SoftReg.GetUnitLimitedPara
            // returns; the IsNullOrEmpty test below handles both the empty and the null result of
            // a failed match.
            string unitName = op.QueryScalar(sqlText);
            int userCount = 0;
            if (string.IsNullOrEmpty(unitName))
            {
                //获取现有用户数量
                sqlText = @"select count(cardid) from ast_cardmain where enable = 1";
                // Enabled cards are counted only when no registration row was found; when one
                // exists, userCount stays 0.
                userCount = op.QueryScalar<int>(sqlText);
            }
            // Joins name and count with a semicolon. Example: no registration row and 42 enabled
            // cards give ";42"; a found row for name N gives "N;0".
            return unitName + ";" + userCount.ToString();
        }
        #endregion

        #region 验证注册信息
        /// <summary>
        /// 验证注册信息
        /// </summary>
        /// <param name="sysInfo">注册信息字符串</param>
        /// <returns></returns>
        public static bool ValidSysRegInfo(string sysInfo)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();

            string regInfo = null;            
            //验证是否去到注册信息
            string sqlText = "select RegInfo from Sys_RegInfo where UintName ='" + EscapeSqlValue(sysInfo) + "'";
            // Only the presence of a non-empty RegInfo for this unit name is tested; its content
            // is not checked in this method.
            regInfo = op.QueryScalar(sqlText);

            if (string.IsNullOrEmpty(regInfo))
            {
                return false;
            }
            // Reached only when RegInfo holds text, so the result is true exactly when such a row
            // exists with a non-empty value.
            return true; 
        }
        #endregion

        #region 获取全部注册信息
        /// <summary>
        /// 获取全部注册信息
        /// </summary>
        /// <returns></returns>
        public static Sys_RegInfo  GetAllSysRegInfo()
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            Sys_RegInfo sys_RegInfo = new Sys_RegInfo();

            //获取全部注册信息
            string sqlText = "select * from Sys_RegInfo ";
            // Reads every Sys_RegInfo row with no filter and no paging.
            sys_RegInfo = op.Read<Sys_RegInfo>(sys_RegInfo._Sys_RegInfo.TableName, sqlText);

            return sys_RegInfo;
        }


        /// <summary>
        /// Writes the pending changes held in sys_RegInfo inside one transaction; the Update result
        /// is handed to EndTransaction and is also what the caller gets back.
        /// </summary>
        public static bool SaveSysRegInfo(Sys_RegInfo sys_RegInfo)
        {
            
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            op.BeginTransaction();
            bool isSucceed;
            isSucceed = op.Update<Sys_RegInfo>(sys_RegInfo);           
            op.EndTransaction(isSucceed);
            return isSucceed;

        }
        #endregion



        #region 获取单位信息
        /// <summary>
        /// 获取单位信息
        /// </summary>
        /// <param name="sqlstr">sql条件语句</param>
        /// <param name="startRec">开始记录</param>
        /// <param name="recNum">总记录数</param>
        /// <param name="nTotalCount">要输出的参数</param>
        /// <param name="isTestSys">是否试用系统</param>
        /// <returns>单位信息</returns>
        public static Sys_Unit GetUnitInfo(string sqlstr, int startRec, int recNum, ref int nTotalCount,bool isTestSys)
        {
            // Pages through enabled units with their matching registration rows and an isReg flag,
            // then fills nTotalCount from a separate count query.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            Sys_Unit dsUnit = new Sys_Unit();
            string sqlText = string.Empty;
            //取当前所有单位的信息,并加上注册信息，用以判断是否已注册
            switch (DataBaseVar.GlobalDataBaseType)
            {
                // On SQL Server, isTestSys true makes isReg 0 for a leaf unit with no matching
                // registration and 1 for every other row; false adds a constant isReg of 0 using
                // the alias = expression form.
                case DataBaseType.MicrosoftSQLServer:
                    sqlText = string.Format(@"SELECT a.*,b.* {1} FROM Sys_Unit a
                              left join sys_reginfo b on a.unitname = b.uintname
                              WHERE a.ENABLE = 1 {0}
                              ORDER BY SEQUENCE", sqlstr, isTestSys ? ", case when  a.isleaf =1 and b.RegInfo is null then 0 else 1 end as isReg" : " , isReg = 0 ");
                    break;
                // Oracle has no alias = expression form, so the constant is written as '0' as
                // isReg; the computed form is the same as on SQL Server.
                case DataBaseType.Oracle:
                    sqlText = string.Format(@"SELECT a.*,b.* {1} FROM Sys_Unit a
                              left join sys_reginfo b on a.unitname = b.uintname
                              WHERE a.ENABLE = 1 {0}
                              ORDER BY SEQUENCE", sqlstr, isTestSys ? ", case when  a.isleaf =1 and b.RegInfo is null then 0 else 1 end as isReg" : " , '0' as isReg ");
                    break;
            } 
                                 
            // sqlstr is appended to this query, where Sys_Unit is aliased a and joined to
            // sys_reginfo, and to the count query below against sys_unit alone, so it has to be
            // valid SQL in both places.
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText, startRec, recNum);

            // With isTestSys false, ValidUnitIsReg re-examines the rows on this page that have
            // isReg and isleaf both equal to 1.
            if (!isTestSys)
            {
                ValidUnitIsReg(ref dsUnit);
            }
            //获取记录总数
            sqlText = string.Format(@"select count(unitid) from sys_unit where ENABLE = 1 {0}", sqlstr);
            // The total leaves out the registration join and counts the enabled units that match
            // sqlstr.
            nTotalCount = op.QueryScalar<int>(sqlText);
            return dsUnit;
        }

        /// <summary>
        /// 验证列表中的单位是否已注册
        /// </summary>
        /// <param name="dsUnit"></param>
        private static void ValidUnitIsReg(ref Sys_Unit dsUnit)
        {
            // DataTable.Select filters the rows already in memory, so the first table needs isReg,
            // isleaf, RegInfo and UintName columns from the query that filled it; the DataSet is
            // changed in place.
            DataRow[] rows = dsUnit.Tables[0].Select( "isReg = 1 and isleaf = 1" );
            foreach ( DataRow row in rows )
            {
                //如果该单位未正确注册,则注册标识改为未注册
                if (!SoftReg.IsUnitReged(row["RegInfo"].ToString(), row["UintName"].ToString(), "REG_KEY_PLACEHOLDER", "REG_KEY_PLACEHOLDER", string.Empty))
                {
                    // When SoftReg.IsUnitReged rejects the stored RegInfo for the unit name, isReg
                    // drops to 0; the change stays in the DataSet and nothing is written back to
                    // the database.
                    row.BeginEdit();
                    row["isReg"] = 0;
                    row.EndEdit();
                }
            }           
           
        }

        #endregion

        #region 查询单位信息
        /// <summary>
        /// 查询单位信息
        /// </summary>
        /// <param name="unitid">要查找的单位</param>        
        /// <returns>查找的单位信息</returns>
        public static Sys_Unit GetUnit(decimal unitid)
        {
            // Reads one enabled unit by id with ast_unit.unittype added through a left join.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;
            Sys_Unit dsUnit = new Sys_Unit();
            
            //获取单位有效的单位信息
            sqlText = string.Format(@"SELECT a.* ,b.unittype
                  FROM Sys_Unit a
                  left join ast_unit b on b.astunitid = a.unitid
                  WHERE a.UNITID = {0:F0} AND a.ENABLE = 1", unitid);

            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName,sqlText);
            // A disabled or missing unit gives zero rows, and the exception tells the user the
            // record was deleted by someone else and to refresh the list.
            if (dsUnit.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return dsUnit;
        }
        #endregion

        /// <summary>
        /// Reads one enabled unit with every Sys_Unit and ast_unit column into an untyped DataSet,
        /// and throws the same deleted-record exception as GetUnit when no row matches.
        /// </summary>
        public static DataSet GetAstSysUnitByID(decimal unitid)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;
            DataSet dsUnit = new DataSet();
            
            //获取单位有效的单位信息
            sqlText = string.Format(@"select a.* , b.* from sys_unit a left join ast_unit b on a.unitid = b.astunitid
                  where a.unitid =  {0:F0} AND a.ENABLE = 1", unitid);

            dsUnit = op.Read(sqlText);
            if (dsUnit.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return dsUnit;
        }

        #region 获取单位的属性类型
        /// <summary>
        /// 获取单位的属性类型
        /// </summary>
        /// <returns></returns>
        public static DataSet GetUnitProperty()
        {
            // Builds eight code-table lookups that op.Read runs in one call; entry n of sqlTextArr
            // fills the table named by entry n of aliasArr, so index 0 becomes codetable1 and
            // index 7 becomes codetable8.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string[] sqlTextArr = new string[8];
            string[] aliasArr = new string[8];
            //财务隶属关系
            sqlTextArr[0] = "select codename from sys_codetable where codetype='财务隶属关系'";
            //单位基本性质
            sqlTextArr[1] = "select codename from sys_codetable where codetype='单位基本性质'";
            //单位类型
            sqlTextArr[2] = "select codename from sys_codetable where codetype='单位类型'";
            //单位预算类别
            sqlTextArr[3] = "select codename from sys_codetable where codetype='单位预算类别'";
	        //单位执行会计制度
            sqlTextArr[4] = "select codename from sys_codetable where codetype='单位执行会计制度'";	        
            //行政隶属关系
            sqlTextArr[5] = "select codename from sys_codetable where codetype='行政隶属关系'";
	        //单位类型
            sqlTextArr[6] = "select codename from sys_codetable where codetype='单位类型'";	        
            //预算级次
            sqlTextArr[7] = "select codename from sys_codetable where codetype='预算级次'";

            aliasArr[0] = "codetable1";
            aliasArr[1] = "codetable2";
            aliasArr[2] = "codetable3";
            aliasArr[3] = "codetable4";
            aliasArr[4] = "codetable5";
            aliasArr[5] = "codetable6";
            aliasArr[6] = "codetable7";
            aliasArr[7] = "codetable8";
            
            // Entries 2 and 6 ask for the same code type, so codetable3 and codetable7 hold the
            // same list.
            DataSet dsUnit = op.Read<DataSet>(aliasArr, sqlTextArr);
                                

            return dsUnit;
        }
        #endregion

        #region 获取行政区划代码
        /// <summary>
        /// 获取行政区划代码
        /// </summary>
        /// <param name="start">起始记录位置</param>
        /// <param name="max">查询数量</param>
        /// <param name="nTotalCount">要输出的参数</param>
        /// <returns></returns>
        public static DataSet GetAdminUnitCode(string condition, int start, int max, ref int nTotalCount)
        {
            // A non-empty condition is matched as a substring of either the code name or the code;
            // an empty condition returns the whole administrative-division list. Example: "AB"
            // gives codename like '%AB%' or code like '%AB%'.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            // 输入名称或代码的模糊匹配条件
            string strWhere  = !string.IsNullOrEmpty(condition) ? " and (codename like'%" + EscapeSqlValue(condition) + "%' or code like'%" + EscapeSqlValue(condition) + "%')" : string.Empty;
          
            //根据开始记录和查询记录数来获取定义的所有行政区划信息
            DataSet dsUnitCode = op.Read("select codename from sys_codetable where codetype='行政区划'" + strWhere , start, max);  
          
            //输出总记录数
            nTotalCount = op.QueryScalar<Int32>("select count(codename) from sys_codetable where codetype='行政区划'" + strWhere);
                 
            // The paged read and the count share strWhere, so nTotalCount agrees with the filter
            // behind the page; start and max go to op.Read as the page start and size.
            return dsUnitCode;
        }
        #endregion

        #region 获取单位信息字典表
        /// <summary>
        /// 获取单位信息字典表
        /// </summary>
        /// <param name="unitid">单位编码</param>
        /// <returns>单位信息字典表</returns>
        public static Sys_Unit.Sys_UnitRow GetUnitDataRow(decimal unitid)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;

            //查询单位有效信息
            sqlText = string.Format(@"SELECT * 
                  FROM Sys_Unit 
                  WHERE UNITID = {0:F0} AND ENABLE = 1", unitid);

            // Reads one enabled unit by id as a typed row, with the table named Sys_Unit; this
            // method makes no check for a missing row, unlike GetUnit.
            return op.DataRowRead<Sys_Unit, Sys_Unit.Sys_UnitRow>("Sys_Unit", sqlText);
        }
        #endregion

        #region 获取单位名称
        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <returns>单位名称</returns>
        public static string GetUnitName(decimal unitid)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;

            //查询单位名称SQL
            sqlText = string.Format(@"select unitname from Sys_Unit where unitid = {0:F0} and enable = 1", unitid);
            // Only enabled units are found; whatever QueryScalar gives for the unitname column is
            // returned unchanged.
            string result = op.QueryScalar(sqlText); 

            return result;
        }
        #endregion

        #region 根据组织机构代码获取组织代码校验位
        /// <summary>
        /// 根据组织机构代码获取组织代码校验位
        /// </summary>
        /// <param name="organCode">传入的组织代码</param>
        /// <returns>校验位</returns>
        public static string GetOrganCodeCheckBit(string organCode)
        {
            //验证传入的代码长度
            if (organCode.Length != 8)
            {
                // The code must be exactly eight characters long; any other length throws before
                // any sum is taken.
                throw new Exception("传入的组织机构代码有误!长度应该是八位!");
            }
            //定义可使用的字符库
            string charDb = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int sumResult = 0;
            // One weight per position, applied in order from the first character to the eighth.
            int[] sumPara = { 3, 7, 9, 10, 5, 8, 4, 2 };
            //进行逐个判断,将基码换成相应的数值*系数相加(Sum)
            for (int i = 0; i < 8; i++)
            {
                // A character's value is its index in charDb after upper-casing: digits 0 to 9
                // keep their value and A to Z become 10 to 35, so lower-case letters are accepted
                // as well.
                int k = charDb.IndexOf(organCode.Substring(i, 1).ToUpper());
                //验证是否在代码数值之间
                if (k < 0)
                {
                    // Any character outside digits and Latin letters gives index -1 and throws
                    // here.
                    throw new Exception("传入的组织机构代码有误!必须只能是英文26个字符和阿拉伯10个数字之一!");
                }
                sumResult += sumPara[i] * k;
            }
            //验证组合代码的校验位,=Mod(11-Mod(Sum,11),11)
            int checkBit = 11 - sumResult % 11;
            // checkBit = 11 - sum mod 11 lies between 1 and 11; 11 is written as 0 and 10 as X.
            // Example: 12345678 gives 3+14+27+40+25+48+28+16 = 201, 201 mod 11 = 3, so checkBit is
            // 8.
            if (checkBit == 11)
            {
                return "0";
            }
            else if (checkBit == 10)
            {
                return "X";
            }
            // Values 1 to 9 are returned as their single digit.
            return checkBit.ToString();
        }
        #endregion

        #region 删除一个单位
        /// <summary>
        /// 删除一个单位(如果该单位下面还有部门,就不能删除)
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <returns>删除是否成功</returns>
        public static bool DeleteUnit(decimal unitid)
        {
            // Refuses to remove a unit that still has an enabled department; otherwise it disables
            // the unit and recomputes its parent's isleaf flag in one transaction.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            //查询该单位有无部门
            string sqlText = string.Empty;
            // One department row is enough to refuse: TOP 1 on SQL Server, ROWNUM <= 1 on Oracle;
            // for any other database type sqlText stays empty.
            switch (DataBaseVar.GlobalDataBaseType)
            {
                case DataBaseType.MicrosoftSQLServer:
                    sqlText = string.Format(@"SELECT TOP 1 a.DEPTID
                                  FROM SYS_DEPT a
                                  WHERE a.UNITID = {0:F0} 
                                        AND a.ENABLE = 1", unitid);
                    break;
                case DataBaseType.Oracle:
                    sqlText = string.Format(@"SELECT a.DEPTID
                                  FROM SYS_DEPT a
                                  WHERE a.UNITID = {0:F0} 
                                        AND a.ENABLE = 1 AND ROWNUM <= 1", unitid);
                    break;
                default:
                    break;
            }

            // A non-empty DEPTID means the unit still has departments, so false is returned before
            // any transaction is opened.
            string deptCode = op.QueryScalar<string>(sqlText);                       

            //如果该单位下还有部门,不能删除
            if (!string.IsNullOrEmpty(deptCode))
            {
                return false;
            }            
            
            op.BeginTransaction();

            //删除单位SQL
            sqlText = string.Format(@"UPDATE Sys_Unit 
                  SET ENABLE = 0
                  WHERE UNITID = {0:F0}", unitid);
            // Deletion is soft: ENABLE becomes 0 and the row stays in the table, which is why the
            // readers in this class filter on ENABLE = 1.
            bool result = op.ExcuteCommand(sqlText);

            //如果是系统执行，同时更改该单位父单位是否叶子节点属性
            if (result)
            {

                // The parent's isleaf is recomputed from its enabled children; because the unit
                // was disabled just above in the same transaction, it is no longer counted.
                // Example: a parent with children A and B keeps isleaf 0 after A goes, and gets
                // isleaf 1 once B goes too.
                sqlText = string.Format(@"UPDATE sys_unit SET isleaf=
                                    (SELECT   CASE WHEN COUNT(unitid) > 0  THEN 0 WHEN  COUNT(unitid) = 0 THEN 1  END  FROM sys_unit
                                    WHERE fatherunitid IN
                                        (SELECT unitid FROM  sys_unit  WHERE unitid =(SELECT fatherunitid FROM sys_unit WHERE unitid={0})) AND ENABLE=1) 
                                    WHERE unitid =(SELECT fatherunitid FROM sys_unit WHERE unitid={0} )", unitid);

                // The parent update runs only when the soft delete succeeded, and result stays
                // false if either statement fails.
                result = result && op.ExcuteCommand(sqlText);
            }
            // EndTransaction receives the combined result, which is also the value the caller
            // gets.
            op.EndTransaction(result);

            return result;           
            
        }    
        #endregion

        #region 根据UnitId查找该单位所对应的财政单位信息
        /// <summary>
        /// 根据UnitId查找该单位所对应的财政单位信息
        /// </summary>
        /// <param name="unitid">单位id</param>
        /// <returns>财政单位信息</returns>
        public static Sys_Unit.Sys_UnitRow FindFinaUnitInfoByUnitId(decimal unitid)
        {
            // Walks up the fatherunitid chain until it reaches a unit with UnitLevel 1 and returns
            // that row; a unit already at level 1 is returned itself. No ENABLE filter is applied,
            // so disabled units on the path are still walked.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;
            // unitid.ToString() uses the current culture, so a whole number such as 12m is written
            // as 12.
            sqlText = @"select *  from sys_unit where unitid = " + unitid.ToString();
            Sys_Unit.Sys_UnitRow unitRow = op.DataRowRead<Sys_Unit, Sys_Unit.Sys_UnitRow>("sys_unit", sqlText);
            if (unitRow == null)
            {                
                // A missing start unit throws with its id in the message.
                throw new Exception("没有unitid是" + unitid.ToString() + "的单位!");
            }
            //如果找的单位是财政单位，主管单位是未知单位返回该结果
            if (unitRow.UnitLevel == 1)
            {
                return unitRow;
            }
            //向上递归查找
            else
            {
                // The self-join reads the parent row directly; a unit with no parent, or whose
                // parent row is missing, gives no row and the exception below.
                sqlText = @"select n.*  from sys_unit t,sys_unit n where t.fatherunitid = n.unitid and t.unitid = " + unitid.ToString();
                Sys_Unit.Sys_UnitRow row = op.DataRowRead<Sys_Unit, Sys_Unit.Sys_UnitRow>("sys_unit", sqlText);
                if (row == null)
                {
                    throw new Exception("查找财政单位失败!");
                }
                if (row.UnitLevel == 1)
                {
                    return row;
                }
                else
                {
                    // Recursion restarts from the parent, which re-reads that row and then looks
                    // one level higher. Example: a level-3 unit reads its level-2 parent, the
                    // recursive call on that parent reads its level-1 parent, and that row is
                    // returned.
                    return FindFinaUnitInfoByUnitId(row.UnitID);
                }
            }
        }
        #endregion

        #region 查询下属单位信息
        /// <summary>
        /// 查询下属单位信息
        /// </summary>
        /// <param name="userid">用户id</param>
        /// <param name="unitid">单位id</param>
        /// <param name="key">条件</param>
        /// <param name="isTestSys">是否测试系统</param>
        /// <param name="start">起始条数</param>
        /// <param name="limit">每页显示</param>
        /// <param name="nTotalCount">总记录数</param>
        /// <returns>下属单位信息</returns>
        public static Sys_Unit GetUserJointUnitInfo(string userid, string unitid, string key, string subsql,bool isTestSys, string start, string limit, ref int nTotalCount)
        {
            // Lists the units the user reaches either directly through SYS_USERUNITRELATION or
            // through a role in SYS_ROLEUSERRELATION linked via SYS_ROLEUNITRELATION, narrowed by
            // subtree, key and subsql, paged, with an isReg flag per row.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();                       
            
            string unitWhere = "";
            // With unitid given, the join to cu keeps only units whose code starts with that
            // unit's code, i.e. the unit and its descendants. ToSqlNumber turns non-numeric text
            // into NULL, and the join then matches no row.
            if (!string.IsNullOrEmpty(unitid))
            {
                switch (DataBaseVar.GlobalDataBaseType)
                {
                    case DataBaseType.MicrosoftSQLServer:                        
                        // SQL Server concatenates the wildcard with +.
                        unitWhere = "JOIN sys_unit cu ON su.unitsyscode LIKE cu.UNITSYSCODE + '%' and cu.unitid = " + ToSqlNumber(unitid);
                        break;
                    case DataBaseType.Oracle:
                        // Oracle concatenates the wildcard with ||.
                        unitWhere = "JOIN sys_unit cu ON su.unitsyscode LIKE cu.UNITSYSCODE || '%' and cu.unitid = " + ToSqlNumber(unitid);
                        break;
                }

            }
            string keyWhere = "";
            if (!string.IsNullOrEmpty(key))                
            {
                // key is matched as a substring of the unit name or of MNEMONICS, after quotes are
                // doubled.
                keyWhere = string.Format(" and (su.unitname like '%{0}%' or su.MNEMONICS like '%{0}%')", EscapeSqlValue(key));
            }

            if (!string.IsNullOrEmpty(subsql))
            {
                // subsql is added after AND exactly as given.
                keyWhere += " and " + subsql;
            }

            
            string sqlText = string.Empty;
            switch (DataBaseVar.GlobalDataBaseType)
            {
                case DataBaseType.MicrosoftSQLServer:
                    // The UNION drops duplicate ids when a unit is reachable both directly and
                    // through roles. With isTestSys true isReg is a constant 0; with false it is 0
                    // only for leaf units without a matching registration row and 1 for the rest.
                    sqlText = string.Format(@"SELECT su.*,d.left01,d.unittype,c.* {3}
                                       FROM sys_unit su {0}  
                                       left join sys_reginfo c on su.unitname = c.uintname
                                       left join ast_unit d on d.astunitid = su.unitid
                                       WHERE su.unitid IN (SELECT unitid 
                                                           FROM SYS_USERUNITRELATION u   
                                                           WHERE 1=1 AND u.userid = '{1}'
                                                           UNION 
                                                           SELECT unitid 
                                                           FROM SYS_ROLEUNITRELATION 
                                                           WHERE roleid IN(SELECT roleid 
                                                                           FROM SYS_ROLEUSERRELATION 
                                                                           WHERE userid='{1}')
                                                          ) 
                                             {2}", unitWhere, EscapeSqlValue(userid), keyWhere, isTestSys ? " ,isReg = 0" : ",case when su.isleaf =1 and c.RegInfo is null then 0 else 1 end as isReg");
                    break;
                case DataBaseType.Oracle:
                    // Same query as the SQL Server branch except that the constant isReg is
                    // written '0' as isReg.
                    sqlText = string.Format(@"SELECT su.*,d.left01,d.unittype,c.* {3}
                                       FROM sys_unit su {0}  
                                       left join sys_reginfo c on su.unitname = c.uintname
                                       left join ast_unit d on d.astunitid = su.unitid
                                       WHERE su.unitid IN (SELECT unitid 
                                                           FROM SYS_USERUNITRELATION u   
                                                           WHERE 1=1 AND u.userid = '{1}'
                                                           UNION 
                                                           SELECT unitid 
                                                           FROM SYS_ROLEUNITRELATION 
                                                           WHERE roleid IN(SELECT roleid 
                                                                           FROM SYS_ROLEUSERRELATION 
                                                                           WHERE userid='{1}')
                                                          ) 
                                             {2}", unitWhere, EscapeSqlValue(userid), keyWhere, isTestSys ? " ,'0' as isReg" : ",case when su.isleaf =1 and c.RegInfo is null then 0 else 1 end as isReg");
                    break;
            }

            Sys_Unit dsUnit = new Sys_Unit();
            //查询有效单位信息
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText, Convert.ToInt32(start), Convert.ToInt32(limit));

            //查询总数
            nTotalCount =Convert.ToInt32(op.QueryScalar("select count(*) from (" + sqlText + ") as tab"));
            if (!isTestSys)
            {
                ValidUnitIsReg(ref dsUnit);
            }
            return dsUnit;
        }        
        #endregion

        #region 获取用户关联的当前单位
        /// <summary>
        /// 获取用户关联的当前单位
        /// </summary>
        /// <param name="userid">用户id</param>
        /// <param name="unitid">单位id</param>
        /// <param name="unitIDs">单位id</param>
        /// <param name="isTestSys">是否测试系统</param>
        /// <param name="start">起始条数</param>
        /// <param name="limit">每页显示</param>
        /// <param name="nTotalCount">总记录数</param>
        /// <returns></returns>
        public static Sys_Unit GetUnitAndChildRightByUser(string userid, string unitid, ref string unitIDs,bool isTestSys, string start, string limit, ref int nTotalCount)
        {
            // Reuses GetUserJointUnitInfo with no key and no subsql, so the same paging and
            // registration handling apply.
            Sys_Unit dsUnit = GetUserJointUnitInfo(userid, unitid, string.Empty, string.Empty, isTestSys, start, limit, ref nTotalCount);
            foreach (Sys_Unit.Sys_UnitRow row in dsUnit._Sys_Unit.Rows)
            {
                // Ids are appended to whatever unitIDs already holds, each followed by a comma,
                // and only for rows on the current page. Example: an empty unitIDs and page rows 5
                // and 7 give "5,7,".
                unitIDs = unitIDs + row.UnitID.ToString() + ",";
            }
            return dsUnit;


        }
        #endregion

        #region 获取角色关联的单位信息
        /// <summary>
        /// 获取角色关联的单位信息
        /// </summary>
        /// <param name="roleid">角色id</param>
        /// <param name="key">条件</param>
        /// <returns></returns>
        public static Sys_Unit GetRoleJointUnitInfo(string roleid,string key)
        {
            
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string keyWhere = "";
            // With roleid empty, the subquery has no role filter and returns units linked to any
            // role.
            if (!string.IsNullOrEmpty(roleid))
            {
                keyWhere = keyWhere + " AND u.roleid = '" + EscapeSqlValue(roleid) + "'";
            }
            //获取角色关联的单位
            string sqlText = string.Format(@"SELECT * FROM sys_unit WHERE unitid IN (SELECT unitid FROM sys_roleunitrelation u   WHERE 1=1 {0} 
                                                )", keyWhere);
            Sys_Unit dsUnit = new Sys_Unit();
            // No ENABLE filter is applied here, so disabled units linked to the role come back
            // too.
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText);

            return dsUnit;
        }
        #endregion

        #region 根据单位id查找该单位和上级的单位
        /// <summary>
        /// 根据单位id查找该单位和上级的单位
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <param name="startRec">开始记录</param>
        /// <param name="recNum">查询记录数</param>
        /// <param name="nTotalCount">记录总数</param>
        /// <returns>单位和上级单位信息</returns>
        public static Sys_Unit GetSameOrUpLevelUnitByUnitID(string unitid,int startRec,int recNum,ref int nTotalCount)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            Sys_Unit dsUnit = new Sys_Unit();
            // Convert.ToDecimal throws on text that is not a number.
            decimal unitidValue = Convert.ToDecimal(unitid);
            // The level-1 ancestor supplies the code prefix that bounds the search to that
            // ancestor's subtree.
            Sys_Unit.Sys_UnitRow row = FindFinaUnitInfoByUnitId(unitidValue);

            //查找该单位和上级单位
            string sqlText = string.Format(
                @"select * from sys_unit a join sys_unit b on a.unitlevel >= b.unitlevel and b.unitid = {0} 
                                where a.unitid not in ({0}) and a.unitsyscode like '{1}%'and a.unitsyscode not in ('{1}') and a.enable = 1
                              ", unitidValue.ToString(CultureInfo.InvariantCulture), EscapeSqlValue(row["unitsyscode"].ToString()));
            // Rows are units a under the prefix whose level number is at least that of the given
            // unit b, excluding both the given unit and the ancestor itself; the join pairs each
            // with b's columns.
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText, startRec, recNum);

            // The query text holds a single asterisk, in select *, so replacing it turns the same
            // query into a count of a.unitid with the same filters.
            sqlText = sqlText.Replace("*","count(a.unitid)");
            //获取记录总数
            nTotalCount = op.QueryScalar<Int32>(sqlText);
            return dsUnit;
        }
        #endregion

        #region 获取所有单位的编码和名称
        /// <summary>
        /// 获取所有单位的编码和名称
        /// </summary>
        /// <returns></returns>
        public static DataSet GetAllUnitAndAdminUser(string subsql)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();

            // Each enabled unit appears with the id of any user in that unit whose id starts with
            // admin; a unit with no such user still appears with a null userid, and a unit with
            // several appears once per user. subsql is appended directly after the last condition.
            string sqlText = @"select unitname,organcode,userid from sys_unit a left join sys_user b on b.userid like 'admin%' and b.unitid = a.unitid where a.enable = 1" + subsql;

            switch (DataBaseVar.GlobalDataBaseType)
            {
                case DataBaseType.Oracle:
                    // On Oracle every + in the text, including any inside subsql, becomes ||, so a
                    // subsql that concatenates strings with + also runs there.
                    sqlText = sqlText.Replace("+", "||");
                    break;
            }


            return op.Read(sqlText);
        }
        #endregion

        /// <summary>
        /// 验证设置单位信息
        /// </summary>
        /// <returns></returns>
        public static bool VerifySettingUnitInfo(string subsql)
        {
            // Checks the unit tree against two layout rules and throws with a message listing
            // offending units, returning true otherwise. Under each enabled level-1 unit there
            // must be exactly one enabled leaf level-3 unit whose ast_unit.left01 is 财政部门. Under
            // each level-2 unit, the leaf level-3 units marked 主管部门 or 财政部门 are counted and, where
            // only 财政部门 is found, a further 二级单位 check runs.
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();    

            //临时数组
            string[] sqlTextArr = null;
            string[] aliasArr = null;
            string[] unitNameArr = null;
            string errorMessage = string.Empty;
            string multipleMessage = string.Empty;
            int i = 0,rowsCount = 0;
           
            string sqlText=string.Empty;

            //获取财政单位
            sqlText = @"select unitid,unitname,unitsyscode from sys_unit where unitlevel = 1 and enable = 1";
            // First phase: one query per enabled level-1 unit.
            DataSet tempDs = op.Read(sqlText);
            
            if (tempDs != null)
            {
                if (tempDs.Tables.Count > 0)
                {                    
                    rowsCount = tempDs.Tables[0].Rows.Count;
                    if (rowsCount > 0)
                    {
                        i = 0;
                        sqlTextArr = new string[rowsCount];
                        aliasArr = new string[rowsCount];
                        unitNameArr = new string[rowsCount];

                        //生成查询所有一级下的所有三级节点财政部门Sql语句
                        foreach (DataRow row in tempDs.Tables[0].Rows)
                        {
                            // The alias built from each unit id keeps the table names distinct,
                            // and unitNameArr[i] stays in step with sqlTextArr[i] so a result
                            // table can be traced back to its unit by position.
                            aliasArr[i] = "table" + row["unitid"].ToString();
                            unitNameArr[i] = row["unitname"].ToString();
                            sqlTextArr[i] = string.Format(@"select unitid,unitname from sys_unit a
                                                        join ast_unit b on a.unitid = b.astunitid and b.enable = 1
                                                        where a.unitsyscode like'{0}%' and b.left01 = '财政部门'
                                                        and a.enable = 1 and a.isleaf = 1 and a.unitlevel = 3", row["unitsyscode"].ToString());
                            i++;
                            
                        }
                        // All per-unit queries run in one Read; the loop below pairs the i-th
                        // returned table with unitNameArr[i], taking the tables in the order of
                        // aliasArr.
                        tempDs = op.Read<DataSet>(aliasArr,sqlTextArr);                       
                                               

                        //验证一级节点和三级节点财政部门设置的正确性
                        if (tempDs != null)
                        {
                            if (tempDs.Tables.Count > 0)
                            {
                                i = 0;
                                errorMessage = string.Empty; multipleMessage = string.Empty;
                                                                
                               
                                foreach ( DataTable table in tempDs.Tables )
                                {
                                    //第三级节点没设置财政部门
                                    if ( table.Rows.Count == 0 )
                                    {
                                        // No matching leaf under this level-1 unit puts its name
                                        // on the missing list.
                                        errorMessage = errorMessage + unitNameArr[i] + ";<br>";
                                    }
                                    //第三级节点设了两个财政部门
                                    if ( table.Rows.Count > 1 )
                                    {
                                        // More than one matching leaf puts its name on the
                                        // duplicate list.
                                        multipleMessage = multipleMessage + unitNameArr[i] + ";<br>";
                                    }
                                    i++;                                        

                                }

                                //如果有错误的单位，抛出异常
                                if (!string.IsNullOrEmpty(errorMessage) || !string.IsNullOrEmpty(multipleMessage))
                                {
                                    if ( !string.IsNullOrEmpty( errorMessage ) )
                                        errorMessage = "第三级节点未设置财政部门有:<br>" + errorMessage;
                                    if ( !string.IsNullOrEmpty( multipleMessage ) )
                                        errorMessage = errorMessage + "第三级节点设了多个财政部门有:<br>" + multipleMessage;
                                    // Both lists are joined into one message, separated by <br>
                                    // breaks, and raised together so every offending unit is
                                    // reported at once.
                                    throw new Exception( "错误提示信息如下:<br>" + errorMessage);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("您在第三级节点的单位中未设置财政部门属性的单位!");   
                        }                        
                        
                    }

                }
            }
            else
            {
                // A null result from the level-1 read also throws.
                throw new Exception("您在第三级节点的单位中未设置财政部门属性的单位!");   
            }
            
            
            //////////////验证二级节点单位,第二层节点均设置了主管部门
            string unitNames = string.Empty,unitSyscodes = string.Empty;
            string[] unitSyscodeArr = null;
            // Second phase: one query per enabled level-2 unit.
            sqlText = @"select unitid,unitname,unitsyscode from sys_unit where unitlevel = 2 and enable = 1";
            tempDs = op.Read(sqlText);
            if (tempDs != null)
            {
                if (tempDs.Tables.Count > 0)
                {

                    rowsCount = tempDs.Tables[0].Rows.Count;
                    if (rowsCount > 0)
                    {
                        i = 0;
                        sqlTextArr = new string[rowsCount];
                        aliasArr = new string[rowsCount];
                        unitNameArr = new string[rowsCount];
                        unitSyscodeArr = new string[rowsCount];

                        //生成查询所有二级下的所有三级节点主管部门和财政部门Sql语句
                        foreach (DataRow row in tempDs.Tables[0].Rows)
                        {
                            aliasArr[i] = "table" + row["unitid"].ToString();
                            unitNameArr[i] = row["unitname"].ToString();
                            unitSyscodeArr[i] = row["unitsyscode"].ToString();
                            // Each query also returns left01 so the switch below can tell 主管部门
                            // rows from 财政部门 rows.
                            sqlTextArr[i] = string.Format(@"select unitid,unitname,left01 from sys_unit a
                                                        join ast_unit b on a.unitid = b.astunitid and b.enable = 1
                                                        where a.unitsyscode like'{0}%' and (b.left01 = '主管部门' or b.left01 = '财政部门')
                                                        and a.enable = 1 and a.isleaf = 1 and a.unitlevel = 3", row["unitsyscode"].ToString());
                            i++;

                        }
                        tempDs = op.Read<DataSet>(aliasArr, sqlTextArr);


                        //验证二级节点和三级节点主管部门设置的正确性
                        if (tempDs != null)
                        {
                            if (tempDs.Tables.Count > 0)
                            {
                                i = 0;
                                errorMessage = string.Empty; multipleMessage = string.Empty;
                                unitNames = string.Empty;
                                unitSyscodes = string.Empty;

                                foreach (DataTable table in tempDs.Tables)
                                {
                                    // The number of marked leaves decides: 0 adds the unit to
                                    // errorMessage; one that is not 主管部门 queues the unit for the
                                    // 二级单位 check; two with the same left01 count as duplicates;
                                    // two that differ pass; three or more count as duplicates.
                                    switch (table.Rows.Count)
                                    {
                                        case 0:
                                            errorMessage += unitNameArr[i] + ",";
                                            break;
                                        case 1:
                                            if (table.Rows[0]["left01"].ToString() != "主管部门")
                                            {
                                                unitNames += unitNameArr[i] + ",";
                                                // unitNames and unitSyscodes grow in step as
                                                // comma-separated lists, so the split arrays below
                                                // line up by index.
                                                unitSyscodes += unitSyscodeArr[i] + ",";
                                            }                                            
                                            break;
                                        case 2:
                                            if (table.Rows[0]["left01"].ToString() == table.Rows[1]["left01"].ToString())
                                            {
                                                multipleMessage = multipleMessage + unitNameArr[i] + ";<br>";
                                            }
                                            break;
                                        default:
                                            multipleMessage = multipleMessage + unitNameArr[i] + ";<br>";
                                            break;
                                    }
                                                                       

                                    i++;
                                }

                                //判断第二级节点上面是否有主管部门没有设置
                                if (!string.IsNullOrEmpty(unitSyscodes))
                                {
                                    string[] levelUnit;
                                    string[] levelUnitName;
                                    // TrimEnd removes the final comma so Split does not add an
                                    // empty last entry.
                                    levelUnit = unitSyscodes.TrimEnd(',').Split(',');
                                    levelUnitName = unitNames.TrimEnd(',').Split(',');


                                    if (levelUnit.Length > 0)
                                    {
                                        i = 0;
                                        sqlTextArr = new string[levelUnit.Length];
                                        aliasArr = new string[levelUnit.Length];

                                        for (int m = 0; m < levelUnit.Length; m++)
                                        {
                                            // Aliases here are table0, table1 and so on by
                                            // position, matching the order of levelUnit.
                                            aliasArr[m] = "table" + m.ToString();
                                            switch (DataBaseVar.GlobalDataBaseType)
                                            {
                                                case DataBaseType.MicrosoftSQLServer:
                                                    // Only existence matters, so one row is enough: top
                                                    // 1 on SQL Server.
                                                    sqlTextArr[m] = string.Format(@"select top 1 unitid from sys_unit a
                                                        join ast_unit b on a.unitid = b.astunitid and b.enable = 1
                                                        where a.unitsyscode like'{0}%' and b.left01 = '二级单位'
                                                        and a.enable = 1 and a.isleaf = 1 and a.unitlevel = 3", levelUnit[m]);
                                                    break;
                                                case DataBaseType.Oracle:
                                                    // Oracle limits to one row with rownum <= 1.
                                                    sqlTextArr[m] = string.Format(@"select unitid from sys_unit a
                                                        join ast_unit b on a.unitid = b.astunitid 
                                                        where a.unitsyscode like'{0}%' and b.left01 = '二级单位'
                                                        and a.enable = 1 and a.isleaf = 1 and a.unitlevel = 3 and rownum <=1", levelUnit[m]);
                                                    break;
                                            }                                            
                                        }

                                        tempDs = op.Read<DataSet>(aliasArr, sqlTextArr);



                                        if (tempDs != null)
                                        {
                                            if (tempDs.Tables.Count > 0)
                                            {
                                                i = 0;
                                                foreach (DataTable table in tempDs.Tables)
                                                {
                                                    // Any 二级单位 leaf under a level-2 unit whose only
                                                    // marked leaf is 财政部门 adds that unit's name to
                                                    // errorMessage.
                                                    if (table.Rows.Count > 0)
                                                    {
                                                        errorMessage = errorMessage + levelUnitName[i] + ";<br>";
                                                    }
                                                    i++;
                                                }

                                                //如果有错误的单位，抛出异常
                                                if (!string.IsNullOrEmpty(errorMessage) || !string.IsNullOrEmpty(multipleMessage))
                                                {
                                                    if (!string.IsNullOrEmpty(errorMessage))
                                                        errorMessage = "第三级节点未设置主管部门有:<br>" + errorMessage;
                                                    if (!string.IsNullOrEmpty(multipleMessage))
                                                        errorMessage = errorMessage + "第三级节点设了多个主管部门有:<br>" + multipleMessage;
                                                    // Errors from the switch and from this check are
                                                    // raised together in one message.
                                                    throw new Exception("错误提示信息如下:<br>" + errorMessage);
                                                }
                                                // Returned when the 二级单位 check found nothing and the
                                                // earlier switch recorded nothing.
                                                return true;
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // When no level-2 unit was queued for the 二级单位 check, the
                                    // method returns true here.
                                    return true;  
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("您在第三级单位中未设置财政部门属性的单位!");
                        }
                    }

                }
            }
            else
            {
                // A null result from the level-2 read throws.
                throw new Exception("您在第三级单位中未设置财政部门属性的单位!");
            }

            // Reached when the level-2 read gave no tables or no rows, or when a later read gave
            // no tables.
            return true;
        }

        /// <summary>
        /// 获取不同类型的单位
        /// </summary>
        /// <param name="userid">用户</param>
        /// <param name="lgunitid">登录单位</param>
        /// <param name="unittype">单位类型(油田分公司)</param>
        /// <returns></returns>
        public static Sys_Unit GetUnitByUType(string userid, string lgunitid, string unittype)
        {
            IDbOperator op = DataBaseVar.GetGlobalDbOperator();
            string sqlText = string.Empty;
                        
            // The login unit's code bounds the results to its subtree; Oracle concatenates with
            // ||, any other type with +. A non-numeric lgunitid becomes NULL and the join returns
            // no rows.
            string unitWhere = "JOIN sys_unit cu ON su.unitsyscode LIKE cu.UNITSYSCODE " + (DataBaseVar.GlobalDataBaseType == DataBaseType.Oracle ? "||" : "+") + " '%' and cu.unitid = " + ToSqlNumber(lgunitid);             

            // Returns only level-3 units the user reaches directly or through roles. A non-empty
            // unittype filters on ast_unit.unittype, and an empty one drops that filter.
            sqlText = string.Format(@"SELECT su.*,d.left01
                                       FROM sys_unit su                                         
                                       left join ast_unit d on d.astunitid = su.unitid
                                       {2}
                                       WHERE su.UnitLevel = 3 and su.unitid IN (SELECT unitid 
                                                           FROM SYS_USERUNITRELATION u   
                                                           WHERE 1=1 AND u.userid = '{0}'
                                                           UNION 
                                                           SELECT unitid 
                                                           FROM SYS_ROLEUNITRELATION 
                                                           WHERE roleid IN(SELECT roleid 
                                                                           FROM SYS_ROLEUSERRELATION 
                                                                           WHERE userid='{0}')
                                                          ) 
                                             {1}", EscapeSqlValue(userid), string.IsNullOrEmpty(unittype) ? "" : " and d.unittype='" + EscapeSqlValue(unittype) + "'", unitWhere);

            Sys_Unit dsUnit = new Sys_Unit();
            //查询有效单位信息
            dsUnit = op.Read<Sys_Unit>(dsUnit._Sys_Unit.TableName, sqlText);

            return dsUnit;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">要拼入SQL字符串的值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal, e.g. it's
            // becomes it''s; % and _ are left as they are, so inside LIKE patterns they still act
            // as wildcards. null comes back as null, which string.Format and + write as empty
            // text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将字符串转换为可拼入SQL的数值
        /// </summary>
        /// <param name="value">数值字符串</param>
        /// <returns>数值文本,无法转换时返回NULL</returns>
        private static string ToSqlNumber(string value)
        {
            decimal number;
            // NumberStyles.Number with the invariant culture accepts a sign, a dot as decimal
            // point and commas as thousands separators, so "1,234.5" becomes 1234.5.
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            // Null or unparsable input gives the SQL literal NULL; compared with =, it matches no
            // row.
            return "NULL";
        }
    }
}
