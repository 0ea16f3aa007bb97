using System;
using System.Linq;
using GarveVik.Data.SysManage;
using GarveVik.Base.DbLink;

namespace GarveVik.Biz.SysManage.Methods
{
    public class ParaSettingMethod
    {
        #region 保存参数设置
        /// <summary>
        /// 保存参数设置
        /// </summary>
        /// <param name="dsPara"></param>
        /// <returns></returns>
        public static bool SavePara(Sys_ParaSetting dsPara)
        {
            IDbOperator dbtool = DataBaseVar.GetGlobalDbOperator();

            bool state = false;

            // Only the first table's rows are checked; null or empty input saves nothing and
            // returns false.
            if (dsPara != null  && dsPara.Tables[0].Rows.Count > 0)
            {
                // The unit's old asset-management rows are deleted in the same transaction, so the
                // update writes the full new set, and a failed update keeps the old one.
                dbtool.BeginTransaction();

                //先删除参数
                if (DelPara(dsPara, dbtool))
                {
                    state = dbtool.Update<Sys_ParaSetting>(dsPara);
                }

                // The update result decides how the transaction ends and is also what the
                // method returns.
                dbtool.EndTransaction(state);
            }

            return state;
        }

        #endregion

        #region 参数删除
        /// <summary>
        /// 参数删除
        /// </summary>
        /// <param name="dbtool">调用方的数据库操作对象(加入其事务),为空时自建</param>
        /// <returns>参数删除是否成功</returns>
        public static bool DelPara(Sys_ParaSetting dsPara, IDbOperator dbtool = null)
        {
            dbtool = dbtool ?? DataBaseVar.GetGlobalDbOperator();
            string strSQL = string.Empty;

            // The unit id comes from the first row only, so every row is taken to belong to that
            // unit.
            Sys_ParaSetting.Sys_ParaSettingRow drPara =
                        (Sys_ParaSetting.Sys_ParaSettingRow)dsPara._Sys_ParaSetting.Rows[0];
           
            //  删除子系统选项
            strSQL = string.Format(
"DELETE FROM Sys_ParaSetting WHERE UNITID='" + drPara.UnitID.ToString() + "' " +
" and SubSysName='资产管理'");

            // The unit id is a number and goes into the SQL literal as it is.
            bool state = dbtool.ExcuteCommand(strSQL);
            return state;
        }
        #endregion

        #region 参数搜索
        /// <summary>
        /// 参数搜索
        /// </summary>
        /// <returns>参数搜索</returns>
        public static Sys_ParaSetting SeachPara(string unitid)
        {
            IDbOperator dbtool = DataBaseVar.GetGlobalDbOperator();
            Sys_ParaSetting ds = new Sys_ParaSetting();
            string strSQL = string.Empty;

            strSQL = string.Format(
 "select * from Sys_ParaSetting " +
"WHERE UNITID='" + (unitid ?? string.Empty).Replace("'", "''") + "' and SubSysName='资产管理'");

            // Returns only this unit's asset-management rows; a null unitid is searched as empty.
            ds = dbtool.Read<Sys_ParaSetting>(ds._Sys_ParaSetting.TableName, strSQL);

            return ds;
        }
        #endregion
    }
}
