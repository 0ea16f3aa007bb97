/*
 * Reads and maintains department rows in Sys_Dept through the global database operator, returning
 * typed Sys_Dept sets, single rows, names or a plain DataSet. Most methods build their SQL text
 * themselves, writing numeric ids without decimals and passing caller text through SqlText or
 * SqlNumber before concatenation. Deletion starts as a flag: DeleteDept sets ENABLE to 0,
 * GetDelDept lists such rows, and RestoreDept or ThoroughDeleteDept later brings them back or
 * removes them for good. The tree lives in FatherDeptId, DeptSysCode and the ISLEAF flag, which
 * the delete and restore paths recompute, while SEQUENCE gives the display order that
 * AdjustDeptSeq rewrites.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using GarveVik.Data.SysManage;
using GarveVik.Base.DbLink;
using GarveVik.Base.Enumerate;

using System.Data;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Every member is static and keeps no state; each call takes its own operator from
    /// DataBaseVar.GetGlobalDbOperator.
    /// </summary>
    public class DeptMethod
    {
        /// <summary>
        /// 获取单位的所有部门
        /// </summary>
        /// <param name="unitid">单位id</param>
        /// <returns>单位的所有部门数据集</returns>
        public static Sys_Dept GetDeptByUnitID(decimal unitid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();

            // Both the department and its unit must be enabled, so a disabled unit yields an empty
            // set even when its departments are still enabled. "F0" writes the id without a
            // fraction, e.g. 1001.0 becomes 1001.
            sql = string.Format(@"SELECT a.*
                      FROM Sys_Dept a
                               JOIN SYS_UNIT b ON a.UNITID = b.UNITID
                      WHERE a.ENABLE = 1 AND b.ENABLE = 1 AND b.UNITID = {0}  
                      ORDER BY a.SEQUENCE", unitid.ToString("F0"));
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            return dsDept;
        }

        /// <summary>
        /// 获取自身及所有子部门信息
        /// </summary>
        /// <param name="deptid">部门id</param>
        /// <returns>部门基本信息</returns>
        public static Sys_Dept GetDeptSlefAndChildren(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();

            sql = string.Format(@"SELECT * 
                  FROM Sys_Dept 
                  WHERE ENABLE = 1 AND DEPTID = {0:F0}", deptid);
            // The prefix is taken from the department's own DeptSysCode. A disabled or missing
            // deptid has neither itself nor children, so the empty set is returned.
            Sys_Dept.Sys_DeptRow tmpDept = dbhelper.DataRowRead<Sys_Dept, Sys_Dept.Sys_DeptRow>(dsDept._Sys_Dept.TableName, sql);
            if (tmpDept == null)
            {
                return dsDept;
            }

            // DeptSysCode is matched as a prefix: with the parent's trimmed code "0102", rows
            // coded "0102", "010201" and "010202" all match, so the department itself comes back
            // with every enabled descendant. Trim keeps trailing blanks out of the pattern, the
            // UNITID filter keeps matches inside the department's own unit, and SqlText doubles
            // any quote in the code.
            sql = string.Format(@"SELECT * 
                  FROM Sys_Dept 
                  WHERE ENABLE = 1 AND UNITID = {0:F0} AND DEPTSYSCODE LIKE '{1}%'  
                  ORDER BY SEQUENCE", tmpDept.UnitID, SqlText(tmpDept.DeptSysCode.Trim()));
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            return dsDept;
        }

        /// <summary>
        /// 获取级联关系的下级部门
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <param name="fatherdeptid">父部门ID</param>
        /// <returns>子部门数据集</returns>
        public static Sys_Dept GetDeptChildren(decimal unitid, decimal fatherdeptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();
            string where = string.Empty;
            // -99 marks the top level: roots are rows whose FatherDeptId is 0 or NULL. Any other
            // value selects only the direct children of that department, not deeper levels.
            if (fatherdeptid != -99)
            {
                where =  " AND FatherDeptId = " + fatherdeptid.ToString("F0");
            }
            else
            {
                where = " AND (FatherDeptId = 0 or  FatherDeptId IS NULL)";
            }

            sql = string.Format(@"SELECT * 
                  FROM Sys_Dept 
                  WHERE ENABLE = 1 AND UNITID = {0} {1} 
                  ORDER BY SEQUENCE", unitid, where);
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            return dsDept;
        }


        /// <summary>
        /// 获取所有部门
        /// </summary>
        /// <returns>部门数据集</returns>
        public static Sys_Dept GetDeptInfo()
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();

            // There is no unit filter, so enabled departments of every unit are returned,
            // including those whose unit is disabled.
            sql = string.Format(@"SELECT * 
                  FROM Sys_Dept
                  WHERE ENABLE = 1 
                  ORDER BY SEQUENCE");
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            return dsDept;
        }

        /// <summary>
        /// 根据部门ID获取部门记录
        /// </summary>
        /// <param name="deptid">部门ID</param>
        /// <returns>部门记录</returns>
        public static Sys_Dept.Sys_DeptRow GetDeptRow(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;

            // Reads one enabled row; a missing or disabled department gives no row, which
            // GetDeptSlefAndChildren handles as null.
            sql = string.Format(@"SELECT * 
                  FROM Sys_Dept 
                  WHERE DEPTID = {0:F0} AND ENABLE = 1", deptid);
            return dbhelper.DataRowRead<Sys_Dept, Sys_Dept.Sys_DeptRow>("Sys_Dept", sql);
        }


        /// <summary>
        /// 获取编辑的部门
        /// </summary>
        /// <param name="deptid">部门ID</param>
        /// <returns>部门数据集</returns>
        public static Sys_Dept GetDeptForEdid(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();

            sql = string.Format(@"SELECT a.*
                  FROM Sys_Dept a 
                        JOIN SYS_UNIT b
                          ON a.UNITID = b.UNITID 
                  WHERE a.DEPTID = {0:F0} AND a.ENABLE = 1 AND b.ENABLE = 1", deptid);
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            // An empty result means the department or its unit is missing or disabled; the method
            // throws rather than return an empty set, so a caller that gets a result can rely on
            // Tables[0] having a row.
            if (dsDept.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return dsDept;
        }

        
        /// <summary>
        /// 获取部门信息
        /// </summary>
        /// <param name="deptid">部门ID</param>
        /// <returns></returns>
        public static Sys_Dept GetDept(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            Sys_Dept dsDept = new Sys_Dept();

            // The left join keeps the department when ast_dept has no matching astdeptid, leaving
            // personnuminlaw null, while the inner join to SYS_UNIT drops it when the unit is
            // disabled.
            sql = string.Format(@"SELECT a.*,d.personnuminlaw
                  FROM Sys_Dept a 
                        JOIN SYS_UNIT b
                          ON a.UNITID = b.UNITID 
                        left join ast_dept d
                          on a.deptid=d.astdeptid
                  WHERE a.DEPTID = {0:F0} AND a.ENABLE = 1 AND b.ENABLE = 1", deptid);
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql);

            if (dsDept.Tables[0].Rows.Count == 0)
            {
                throw new Exception("该记录已被其他用户删除，不能操作，请刷新列表获取最新数据！");
            }
            return dsDept;
        }

        /// <summary>
        /// 根据SQL查询数据
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="startRec">开始位置</param>
        /// <param name="RecNum">页记录数</param>
        /// <param name="nTotalCount">总记录数</param>
        /// <returns></returns>
        public static Sys_Dept GetDeptBySql(string[] sql, int startRec, int RecNum, ref int nTotalCount)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            Sys_Dept dsDept = new Sys_Dept();

            // sql[0] is the page query, read from startRec for RecNum rows, and sql[1] must be a
            // count query whose scalar becomes nTotalCount; both elements are required.
            dsDept = dbhelper.Read<Sys_Dept>(dsDept._Sys_Dept.TableName, sql[0], startRec, RecNum);
            nTotalCount = dbhelper.QueryScalar<int>(sql[1]);

            return dsDept;

        }


        /// <summary>
        /// 获取部门名称
        /// </summary>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public static string GetDeptName(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            // There is no ENABLE filter, so names of flagged-as-deleted departments are still
            // returned.
            sql = string.Format(@"select deptname from Sys_Dept where deptid = {0:F0}",deptid);
            string deptname = dbhelper.QueryScalar(sql);
            return deptname;

        }


        /// <summary>
        /// 删除部门信息
        /// </summary>
        /// <param name="deptid">部门id</param>
        /// <returns>true或false</returns>
        public static bool DeleteDept(decimal deptid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            try
            {
                // The check query depends on the database type: TOP 1 on SQL Server and ROWNUM on
                // Oracle each stop at the first person found in the department.
                switch (DataBaseVar.GlobalDataBaseType)
                {
                    case DataBaseType.SybaseAdaptiveServerEnterprise:
                        break;
                    case DataBaseType.MicrosoftSQLServer:
                        sql = string.Format(@"SELECT TOP 1 a.PersonID
                                  FROM SYS_PERSON a
                                  WHERE a.DEPTID = {0:F0}", deptid);
                        break;
                    case DataBaseType.Oracle:
                        sql = string.Format(@"SELECT a.PERSONID
                                  FROM SYS_PERSON a
                                  WHERE a.DEPTID = {0:F0} 
                                        AND ROWNUM <= 1", deptid);
                        break;
                    case DataBaseType.DB2:
                        break;
                }
                string personId = dbhelper.QueryScalar<string>(sql);
                // Any person row pointing at the department, enabled or not, makes the method
                // return false without touching Sys_Dept.
                if (!string.IsNullOrEmpty(personId))
                {
                    return false;
                }

                List<string> sqlList = new List<string>();

                // The department is only disabled; its row stays so GetDelDept can list it and
                // RestoreDept can bring it back.
                sql = string.Format(@"UPDATE Sys_Dept 
                  SET ENABLE = 0
                  WHERE DEPTID = {0:F0}", deptid);

                sqlList.Add(sql);
                // Recomputes the parent's ISLEAF from its enabled children. It runs after the
                // disable in the same batch, so the department being removed is no longer counted:
                // for a parent with children 11 and 12, deleting 12 counts 1 and sets ISLEAF 0,
                // and deleting 11 next counts 0 and sets ISLEAF 1.
                string relateSql = string.Format(@"update sys_dept set isleaf = 
                                    (SELECT   CASE WHEN COUNT(deptid) > 0  THEN 0 WHEN  COUNT(deptid) = 0 THEN 1  END  FROM sys_dept
                                    WHERE FATHERDEPTID IN
                                        (SELECT deptid FROM  sys_dept  WHERE deptid =(SELECT FATHERDEPTID FROM sys_dept WHERE deptid={0})) AND ENABLE=1)
                                    WHERE deptid =(SELECT FATHERDEPTID FROM sys_dept WHERE deptid = {0})",deptid);

                if (!string.IsNullOrEmpty(relateSql)) sqlList.Add(relateSql);

                // Both updates run in one transaction ended with the batch's result, so the
                // disable and the leaf recount stand or fall together.
                dbhelper.BeginTransaction();

                bool bOk = dbhelper.ExcuteCommands(sqlList.ToArray());
                dbhelper.EndTransaction(bOk);
                return bOk;
            }
            catch (Exception)
            {
                // Any exception, from the check query or the updates, is reported as false.
                return false;
            }
        }

        /// <summary>
        /// 调整部门顺序
        /// </summary>
        /// <param name="cDeptID">当前部门ID</param>
        /// <param name="eDeptID">交换部门ID</param>
        /// <param name="unitID">单位ID</param>
        /// <param name="level">等级</param>
        /// <returns>true或false</returns>
        public static bool AdjustDeptSeq(string cDeptID, string eDeptID, string unitID, string level)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            //当前序号
            sql = "select Sequence from sys_dept where deptid = '" + SqlText(cDeptID) + "' and enable = 1";
            // cSeq is the moving department's place and eSeq the place of the department it is
            // dropped on; an empty eDeptID leaves eSeq at 0.
            decimal cSeq = dbhelper.QueryScalar<decimal>(sql);
            //交换序号
            decimal eSeq = 0;
            if (!string.IsNullOrEmpty(eDeptID))
            {
                sql = "select Sequence from sys_dept where deptid = '" + SqlText(eDeptID) + "' and enable = 1";
                eSeq = dbhelper.QueryScalar<decimal>(sql);
            }
            string[] sqlList = new string[2];
            // Moving down (cSeq < eSeq): rows of the same unit and level in (cSeq, eSeq] each drop
            // by one and the moved row takes eSeq. Example: cSeq 2, eSeq 5 turns 3, 4, 5 into 2,
            // 3, 4 and the moved row into 5. The strict lower bound leaves the moved row out of
            // the shift.
            if (cSeq < eSeq)
            {
                sqlList[0] = "update sys_dept set Sequence = Sequence - 1 where unitid = "
                            + SqlNumber(unitID) + " and Sequence > " + cSeq + " and Sequence <= " + eSeq + " and deptlevel=" + SqlNumber(level);

                sqlList[1] = "update sys_dept set Sequence = " + eSeq + " where deptid = " + SqlNumber(cDeptID);
            }
            else
            {
                // Moving up: rows strictly between eSeq and cSeq each rise by one and the moved
                // row takes eSeq + 1, just after the target. Example: cSeq 5, eSeq 2 turns 3, 4
                // into 4, 5 and the moved row into 3. With eSeq 0 from an empty eDeptID, the moved
                // row becomes 1, the first place.
                sqlList[0] = "update sys_dept set Sequence = Sequence + 1 where unitid = "
                            + SqlNumber(unitID) + " and Sequence > " + eSeq + " and Sequence < " + cSeq + " and deptlevel=" + SqlNumber(level);

                sqlList[1] = "update sys_dept set Sequence = " + (eSeq + 1) + " where deptid = " + SqlNumber(cDeptID);
            }
            // The shift must run before the moved row is set, in array order, because the moved
            // row's new value lies inside the shifted range and would otherwise be shifted again.
            bool bOk = dbhelper.ExcuteCommands(sqlList);

            return bOk;
        }

        /// <summary>
        /// 获取已删除的部门
        /// </summary>
        /// <param name="unitid">单位Id</param>
        /// <returns>已删除的部门数据集</returns>
        public static DataSet GetDelDept(decimal unitid)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = string.Empty;
            DataSet dsDept = new DataSet();

            // Lists the unit's disabled departments with computed columns: isDel counts enabled
            // Ast_ChangeMain rows naming the department as old or new department, isRes counts
            // enabled departments of the same unit with the same deptusercode, isRes1 is 1 when
            // the parent row exists but is disabled, and isRes2 is 1 when FATHERDEPTID is non-zero
            // but no such department row exists.
            sql = string.Format(@"SELECT a.*,(select count(*) from Ast_ChangeMain where (olddeptid=a.deptid or newdeptid=a.deptid) and ENABLE=1) isDel,(select count(*) from Sys_Dept where ENABLE=1 and deptusercode=a.deptusercode and UNITID=a.UNITID) isRes,(select count(*) from Sys_Dept where ENABLE=0 and deptid=a.FATHERDEPTID) isRes1,(select count(*) from Sys_Dept b where b.deptid=a.deptid and b.FATHERDEPTID<>0 and (select count(*) from Sys_Dept where deptid=b.FATHERDEPTID)=0) isRes2
                  FROM Sys_Dept a
                  WHERE a.ENABLE = 0 AND a.UNITID = {0} ORDER BY a.SEQUENCE", unitid);
            dsDept = dbhelper.Read(sql);

            return dsDept;
        }

        /// <summary>
        /// 彻底删除部门
        /// </summary>
        /// <param name="deptids">部门Id</param>
        /// <returns>是否成功</returns>
        public static bool ThoroughDeleteDept(string deptids)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = "";

            bool bOk = true;

            dbhelper.BeginTransaction();

            // deptids is a comma-separated list such as "11,12", and each id is deleted from the
            // table for good. Text that is not a number becomes NULL through SqlNumber and matches
            // no row.
            foreach (string deptid in deptids.Split(','))
            {
                sql = string.Format(@"DELETE Sys_Dept WHERE DEPTID = {0}", SqlNumber(deptid));
                // Once a delete fails, && skips the rest and the transaction is ended with false.
                bOk = bOk && dbhelper.ExcuteCommand(sql);
            }
            dbhelper.EndTransaction(bOk);
            return bOk;
        }

        /// <summary>
        /// 还原部门
        /// </summary>
        /// <param name="deptids">部门Id</param>
        /// <returns>是否成功</returns>
        public static bool RestoreDept(string deptids)
        {
            IDbOperator dbhelper = DataBaseVar.GetGlobalDbOperator();
            string sql = "";

            bool bOk = true;

            dbhelper.BeginTransaction();

            foreach (string deptid in deptids.Split(','))
            {
                // Each restored row is first marked a leaf; the statement after the loop then
                // clears ISLEAF on every department that is the father of an enabled row, so
                // restoring parent 10 with child 11 leaves 10 with ISLEAF 0 and 11 with 1.
                sql = string.Format(@"UPDATE Sys_Dept SET ENABLE=1,ISLEAF=1 WHERE DEPTID = {0}", SqlNumber(deptid));
                bOk = bOk && dbhelper.ExcuteCommand(sql);
            }

            // Runs over the whole table, not only the restored rows, and only clears flags; it
            // never sets one back to 1.
            sql = string.Format(@"UPDATE Sys_Dept SET ISLEAF=0 WHERE DEPTID IN (SELECT FATHERDEPTID FROM Sys_Dept WHERE ENABLE=1)");
            bOk = bOk && dbhelper.ExcuteCommand(sql);

            dbhelper.EndTransaction(bOk);
            return bOk;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Convert.ToString turns a null value into an empty string, and each single quote is
            // doubled, so a'b becomes a''b inside a quoted literal.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 将数字文本转换为SQL数值，无效时为NULL
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            // Parses with the invariant culture and thousands separators allowed, so "1,000" gives
            // 1000; text that does not parse, including null, gives the literal NULL, and a WHERE
            // equality with NULL matches no row.
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            return "NULL";
        }
    }
}
