/*
 * Hands out new keys for tables from bookkeeping tables in the global database. GetSysCode builds
 * layered string codes from the per-table rule in Sys_IDManager and the per-layer widths in
 * Sys_IDManagerStep, numbering one past the largest existing code under a parent prefix. The GetId
 * overloads advance a named counter in sys_seq inside a transaction and return its new value, and
 * GetTempTable names a table from such a counter. Each value written between single quotes in the
 * SQL passes through QuoteValue, and each method fetches the global database operator itself.
 */
using System;
using GarveVik.Base.DbLink;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Code管理器
    /// </summary>
    public class IdCodeManager
    {
        /// <summary>
        /// 通过id管理器得到数据表的Id号
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="idColumn">Id列名</param>
        /// <param name="condition">条件语句</param>
        /// <returns>获取的唯一ID号</returns>
        public static string GetSysCode(string tableName,
            string idColumn,string upCode,int stepNo,string condition)
        {
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
            
            string sql=string.Empty;
            string sysCode=string.Empty;
            //读本数据表的Code管理器
            sql = "SELECT * FROM Sys_IDManager WHERE ManagerName = '"
                + QuoteValue(tableName.ToLower()) + "'";

            // The rule row is looked up by the lower-cased table name, so callers may pass the
            // table name in any case; a missing row stops with Garvevik_Code_01.
            Sys_IDManager.Sys_IDManagerRow managerRow=
                dbOperator.DataRowRead<Sys_IDManager,Sys_IDManager.Sys_IDManagerRow>
                ("Sys_IDManager", sql);

            if (managerRow==null)
            {
                throw new Exception("该表的Code管理规则尚未设置! Garvevik_Code_01;");
            }

            //读本数据表指定层节点的编码管理器
            sql = "SELECT * FROM Sys_IDManagerStep WHERE ManagerName = '"
                + QuoteValue(tableName.ToLower()) + "' AND StepNo = " + stepNo;

            Sys_IDManagerStep.Sys_IDManagerStepRow managerStepRow =
               dbOperator.DataRowRead<Sys_IDManagerStep, Sys_IDManagerStep.Sys_IDManagerStepRow>
               ("Sys_IDManagerStep", sql);

            if (null == managerStepRow)
            {
                throw new Exception("该表的Code管理规则尚未设置!  Garvevik_Code_02;"); 
            }

            // This runs after the layer lookup, so a layer with no row reports Garvevik_Code_02
            // rather than this message.
            if (stepNo > managerRow.ManagerStep)
            {
                throw new Exception("传入的层数已经超越该表的Code管理规则设置!");
            }

            // A code at this layer is as long as all layers up to it put together, e.g. widths 2
            // and 3 give a length of 5 for layer 2.
            sql = "SELECT SUM(StepBit) FROM Sys_IDManagerStep WHERE ManagerName = '"
                + QuoteValue(tableName.ToLower()) + "' AND StepNo <= " + stepNo;

            string stepLen = dbOperator.QueryScalar(sql);

            // Only codes of exactly that length under the parent prefix are candidates;
            // equal-length zero-padded codes compare as strings in numeric order, so MAX yields
            // the highest number.
            sql = "SELECT MAX(" + idColumn + ") FROM " + tableName + " WHERE 1 = 1 ";

            if (!string.IsNullOrEmpty(condition))
            {
                sql = sql + " AND " + condition;
            }
            // MySQL spells the string length function LENGTH, while the other branch uses LEN.
            if (DataBaseVar.GlobalDataBaseType == DataBaseType.MySQL)
            {
                sql = sql + " AND LENGTH(" + idColumn
                    + ") =" + stepLen
                    + " AND " + idColumn + " LIKE '" + QuoteValue(upCode) + "%'";
            }
            else
            {
                 sql = sql + " AND LEN(" + idColumn + ") ="
                     + stepLen
                    + " AND " + idColumn + " LIKE '" + QuoteValue(upCode) + "%'";
            }

            string sysCodeMax = dbOperator.QueryScalar(sql);

            // No code exists under this parent yet, so numbering starts at 1 padded to this
            // layer's width, e.g. "01" + "001" gives "01001".
            if (string.IsNullOrEmpty(sysCodeMax))
            {
                sysCode = upCode +"1".PadLeft(Convert.ToInt32(managerStepRow.StepBit), '0');
            }
            else
            {
                // Strips the parent prefix so only this layer's digits are incremented; with no
                // parent the whole code is this layer.
                string subCode=string.IsNullOrEmpty(upCode)?sysCodeMax:sysCodeMax.Substring(upCode.Length);

                bool isCodeUsedUp = true;

                // A part made only of nines, such as "999" at width 3, has no room left, since the
                // next number would need an extra digit.
                foreach (char digit in subCode)
                {
                    if (digit != '9')
                    {
                        isCodeUsedUp = false;
                        break;
                    }
                }

                if (isCodeUsedUp)
                {
                    throw new Exception("Code管理器设置的编码规则长度不够,已经被使用完毕!");
                }

                // E.g. max "01007" with parent "01" gives "007", then 8, padded to "008", giving
                // "01008".
                sysCode = upCode + Convert.ToString(int.Parse(subCode) + 1).PadLeft(Convert.ToInt32(managerStepRow.StepBit), '0');
            }

            return sysCode;
        }

        /// <summary>
        /// 读取指定层的长度
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="stepNo">层数</param>
        /// <returns>层长度:单位:bit</returns>
        public static int GetSysCodeStep(string tableName, int stepNo)
        {
            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();

            string sql = string.Empty;
            
            //读本数据表指定层节点的编码管理器
            sql = "SELECT * FROM Sys_IDManagerStep WHERE ManagerName = '" 
                + QuoteValue(tableName.ToLower()) + "' AND StepNo = " + stepNo;


            Sys_IDManagerStep.Sys_IDManagerStepRow managerStepRow = 
               dbOperator.DataRowRead<Sys_IDManagerStep, Sys_IDManagerStep.Sys_IDManagerStepRow>
               ("Sys_IDManagerStep", sql);

            if (null == managerStepRow)
            {
                throw new Exception("该表的Code管理规则尚未设置!  Garvevik_Code_02;"); 
            }

            // Returns the width of this single layer, not the summed length used by GetSysCode.
            return Convert.ToInt32(managerStepRow.StepBit);
        }

        /// <summary>
        /// 通过数据表Id管理器得到该数据表的最大Id号
        /// </summary>
        /// <param name="tableName">数据表的名字</param>
        /// <param name="colName">需要求ID值的数据列(一般情况为tableName的tableId值)</param>
        /// <returns>返回最大ID值</returns>
        public static int GetId(string tableName, string colName)
        {
            int id = 0;

            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();

            string sql = string.Empty;

            // 开始事务
            dbOperator.BeginTransaction();

            //修改数据表IdManagetr表
            sql = "update sys_seq set seqvalue =seqvalue + 1 where seqname ='" +
                QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "'";

            // Incrementing before reading makes the read return the value just reserved, with both
            // steps inside the same transaction.
            dbOperator.ExcuteCommand(sql);

            //读取数据表IdManager表的最大ID
            sql = "select seqvalue from sys_seq where seqname ='" +
                QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "'";

            // A read that cannot be parsed as a number is taken to mean the counter row is
            // missing, so the row is created starting at 1; the finally block commits on both
            // paths.
            try
            {
                id = int.Parse(dbOperator.QueryScalar(sql));
            }
            catch
            {
                sql = " insert into sys_seq (SEQNAME,SEQVALUE) values('" +
                    QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "',1)";

                dbOperator.ExcuteCommand(sql);
                id = 1;
            }
            finally
            {
                // 提交事务
                dbOperator.EndTransaction(true);
            }

            //返回Id
            return id;
        }

        /// <summary>
        /// 通过数据表Id管理器得到该数据表的最大Id号
        /// </summary>
        /// <param name="tableName">数据表的名字</param>
        /// <param name="colName">需要求ID值的数据列(一般情况为tableName的tableId值)</param>
        /// <param name="nCount">要获取的ID值数</param>
        /// <returns>返回最大ID值</returns>
        public static int GetId(string tableName, string colName, int nCount)
        {
            int id = 0;

            IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();

            string sql = string.Empty;

            // 开始事务
            dbOperator.BeginTransaction();

            //修改数据表IdManagetr表
            sql = "update sys_seq set seqvalue =seqvalue + " + nCount
                + " where seqname ='" +
                QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "'";

            // Reserves a block of nCount values and returns its top, e.g. a counter at 10 with
            // nCount 5 returns 15, leaving 11 to 15 for the caller.
            dbOperator.ExcuteCommand(sql);

            //读取数据表IdManager表的最大ID
            sql = "select seqvalue from sys_seq where seqname ='" +
                QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "'";

            try
            {
                id = int.Parse(dbOperator.QueryScalar(sql));
            }
            catch
            {
                // A new counter starts at nCount, so the caller's block is 1 to nCount.
                sql = " insert into sys_seq (SEQNAME,SEQVALUE) values('" +
                    QuoteValue(tableName.ToLower() + '$' + colName.ToLower()) + "'," + nCount + ")";

                dbOperator.ExcuteCommand(sql);
                id = nCount;
            }
            finally
            {
                // 提交事务
                dbOperator.EndTransaction(true);
            }

            //返回Id
            return id;
        }

        /// <summary>
        /// 通过id管理器得到Temp表名
        /// 经由该方式读取的临时表必须手动释放
        /// </summary>        
        /// <returns>返回临时表名</returns>
        public static string GetTempTable()
        {
            // Draws from the counter named "temp$temp", giving names such as "Temp_42".
            string tempTableName = "Temp_" + GetId("temp", "temp").ToString();

            return tempTableName;
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">字符串值</param>
        /// <returns>转义后的字符串</returns>
        private static string QuoteValue(string value)
        {
            // Doubles each single quote so the value stays inside its SQL string literal, e.g.
            // "a'b" becomes "a''b"; null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
