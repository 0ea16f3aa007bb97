/*
 * Reads, replaces and removes rows of the sys_desktop table through the global database operator.
 * Rows are selected by any mix of user, unit, function type and subsystem. SaveDeskTop replaces a
 * set of icons: it deletes the rows that match the keys of the first row, then inserts every row
 * under a new id, all in one transaction. DelDeskTop accepts an operator so that its delete can
 * run inside that transaction. Every filter value passes through SqlQuote before it is placed in
 * the SQL text.
 */
using System;
using GarveVik.Base.DbLink;
using GarveVik.Data.SysManage;
namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    /// Reads, saves and deletes a user's desktop icons, selected by user, unit, function type and
    /// subsystem. A delete given the caller's operator joins that operator's transaction.
    /// </summary>
    public class DeskTopMethod
    {
        /// <summary>
        /// 查询桌面图标
        /// </summary>
        public static Sys_Desktop GetDeskTop(string userid, string unitid, string funtiontype, string subsysname)
        {
            IDbOperator db = DataBaseVar.GetGlobalDbOperator();
            string wherestr = string.Empty;
            // Each non-empty filter adds one condition, and " and " is put in front of every
            // condition after the first. For example, userid u1 with subsysname s gives
            // "userid='u1' and  subsysname='s'".
            if (!string.IsNullOrEmpty(userid))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " userid='" + SqlQuote(userid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " unitid='" + SqlQuote(unitid) + "'";
            }
            if (!string.IsNullOrEmpty(funtiontype))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " funtiontype='" + SqlQuote(funtiontype) + "'";
            }
            if (!string.IsNullOrEmpty(subsysname))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " subsysname='" + SqlQuote(subsysname) + "'";
            }

            // When all four filters are empty, no where clause is added and the whole table is
            // read.
            string sqlCmd = string.Format("select * from sys_desktop {0}", !string.IsNullOrEmpty(wherestr) ? " where " + wherestr : string.Empty);

            Sys_Desktop ds = new Sys_Desktop();
            // The dataset created on the line above is used only to get the table name; the result
            // is the dataset that Read returns.
            ds = db.Read<Sys_Desktop>(ds._Sys_Desktop.TableName, sqlCmd);

            return ds;
        }

        /// <summary>
        /// 保存桌面图标
        /// </summary>
        public static Boolean SaveDeskTop(Sys_Desktop dsDesk)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();
            bool bUpdateSuccess = false;
            Sys_Desktop.Sys_DesktopRow rw = null;
            // An empty dataset returns false without opening a transaction or touching the
            // database.
            if (dsDesk._Sys_Desktop.Rows.Count > 0)
            {
                // The delete keys come from the first row alone. Rows whose user, unit, function
                // type or subsystem differ from it are inserted without their own old icons being
                // deleted.
                rw = (GarveVik.Data.SysManage.Sys_Desktop.Sys_DesktopRow)(dsDesk._Sys_Desktop.Rows[0]);
                // The old icons are deleted in the same transaction, so they come back when the
                // later insert fails.
                dbOp.BeginTransaction();
                try
                {
                    if (DelDeskTop(rw.UserId.ToString(), rw.UnitId.ToString(), rw.FuntionType.ToString(), rw.SubSysName.ToString(), dbOp))
                    {
                        foreach (GarveVik.Data.SysManage.Sys_Desktop.Sys_DesktopRow row in dsDesk._Sys_Desktop.Rows)
                        {
                            // Every row gets a new id from IdCodeManager before the insert, even a
                            // row that already had one.
                            row.DeskId = IdCodeManager.GetId("Sys_Desktop", "DESKID");
                        }
                        bUpdateSuccess = dbOp.Update(dsDesk);
                    }
                }
                catch
                {
                    // An exception ends the transaction with false and is rethrown, so the caller
                    // sees the error rather than a false result.
                    dbOp.EndTransaction(false);
                    throw;
                }
                // If the delete reports failure, Update is never called, bUpdateSuccess stays
                // false, and the transaction ends with false.
                dbOp.EndTransaction(bUpdateSuccess);
            }
            return bUpdateSuccess;
        }

        /// <summary>
        /// 删除桌面图标
        /// </summary>
        public static Boolean DelDeskTop(string userid, string unitid, string funtiontype, string subsysname, IDbOperator db = null)
        {
            db = db ?? DataBaseVar.GetGlobalDbOperator();
            string wherestr = string.Empty;
            if (!string.IsNullOrEmpty(userid))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " userid='" + SqlQuote(userid) + "'";
            }
            if (!string.IsNullOrEmpty(unitid))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " unitid='" + SqlQuote(unitid) + "'";
            }
            if (!string.IsNullOrEmpty(funtiontype))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " funtiontype='" + SqlQuote(funtiontype) + "'";
            }
            if (!string.IsNullOrEmpty(subsysname))
            {
                wherestr += (!string.IsNullOrEmpty(wherestr) ? " and " : string.Empty) + " subsysname='" + SqlQuote(subsysname) + "'";
            }

            // With every filter empty, the command has no where clause and applies to every row of
            // sys_desktop.
            string sqlCmd = string.Format("delete from sys_desktop {0}", !string.IsNullOrEmpty(wherestr) ? " where " + wherestr : string.Empty);

            return db.ExcuteCommand(sqlCmd);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal: O'Neil
            // becomes O''Neil. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
