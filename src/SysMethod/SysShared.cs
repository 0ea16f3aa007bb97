/*
 * Writes system log rows and reads or writes parameter values in Sys_ParaSetting through the
 * global database operator. Parameters are keyed by subsystem, parameter name and unit id. The
 * overloads that take no unit pass -99, so a value written without a unit is read back without
 * one. A parameter write first reads the stored row for its key, then updates that row or adds a
 * new one, and saves with a single Update.
 */
using System;

using GarveVik.Base.DbLink;
using GarveVik.Data.SysManage;
using GarveVik.Biz.SysManage.Methods;
using GarveVik.Base.MsWin;

namespace GarveVik.Biz.SysManage.SysMethod
{
    public class SysShared
    {
        /// <summary>
        /// 记录系统日志
        /// </summary>
        public static Boolean WriteSysLog(string subSystemName,
                        Sys_User.Sys_UserRow user,
                        string opMsg)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();

            Sys_Logs sysLogs = new Sys_Logs();
            GarveVik.Data.SysManage.Sys_Logs.Sys_LogsRow newLogsRow = sysLogs._Sys_Logs.NewSys_LogsRow();

            // The id comes from IdCodeManager, and the time is the local clock of the running
            // machine.
            newLogsRow.Id = IdCodeManager.GetId("Sys_Logs", "ID");
            newLogsRow.SubSystemName = subSystemName;
            newLogsRow.RecDate = DateTime.Now;
            newLogsRow.UserID = user.UserID;
            newLogsRow.UserName = user.UserName;
            newLogsRow.OperateItem = opMsg;
            // IP, MAC address and machine name describe the machine running this code, not
            // anything taken from the user row.
            newLogsRow.UserIP = Winsysuse.LocalIP();
            newLogsRow.UserMAC = Winsysuse.LocalMAC();
            newLogsRow.UserMachine = Winsysuse.LocalName();

            sysLogs._Sys_Logs.AddSys_LogsRow(newLogsRow);

            return dbOp.Update(sysLogs);

        }

        public static Boolean WriteSysPara(string subSystemName, string paraName, string ParaValue)
        {
            return WriteSysPara(subSystemName, paraName, -99, ParaValue);
        }
        public static Boolean WriteSysPara(string subSystemName, string paraName, int unitid, string ParaValue)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();
            // The three key values are passed as the parameters @p0 to @p2 rather than as SQL
            // text, so no quoting is done here.
            Sys_ParaSetting sps = dbOp.Read<Sys_ParaSetting>("Sys_ParaSetting",
                "select * from Sys_ParaSetting where SubSysName = @p0 and ParaName = @p1 and UnitID = @p2",
                new object[] { subSystemName, paraName, unitid });

            // The lookup runs on the stored row of this key, if there is one, so a second write
            // updates it; otherwise a new row is added.
            Sys_ParaSetting.Sys_ParaSettingRow spsr = sps._Sys_ParaSetting.FindBySubSysNameParaNameUnitID(subSystemName, paraName, unitid);
            if (spsr == null)
            {
                // A new row gets its three key fields here. The value itself is set after the if,
                // so it is written for both new and existing rows.
                spsr = sps._Sys_ParaSetting.NewSys_ParaSettingRow();
                spsr.SubSysName = subSystemName;
                spsr.UnitID = unitid;
                spsr.ParaName = paraName;
                sps._Sys_ParaSetting.AddSys_ParaSettingRow(spsr);
            }
            spsr.ParaValue = ParaValue;
            return dbOp.Update(sps);
        }
        public static string ReadSysPara(string subSystemName, string paraName)
        {
            return ReadSysPara(subSystemName, paraName, -99);
        }
        public static string ReadSysPara(string subSystemName, string paraName,int unitid)
        {
            IDbOperator dbOp = DataBaseVar.GetGlobalDbOperator();
            string dbCmd = string.Empty;
          
            // Strings are escaped, and the int unitid is appended unquoted. For example, subsystem
            // A, parameter B and the default unit give "... ParaName ='B' and UnitID = -99".
            dbCmd = "select ParaValue from Sys_ParaSetting where SubSysName ='" + SqlQuote(subSystemName) + "' and ParaName ='" + SqlQuote(paraName) + "' and UnitID = " + unitid.ToString() ;
            return dbOp.QueryScalar(dbCmd);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Turns each single quote into two, for example a'b into a''b. Null is returned
            // unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
 
    }
}
