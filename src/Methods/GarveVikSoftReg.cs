/*
 * Reads the stored registration record for the unit name given by SoftReg.GetUnitLimitedPara,
 * decrypts it with the DES helper and returns the integer found after the "$$$$" separator.
 */
using System;
using GarveVik.Base.DbLink;
using GarveVik.Data.SysManage;

namespace GarveVik.Biz.SysManage.Methods
{
   public class GarveVikSoftReg
    {
       /// <summary>
       /// 获取登记信息
       /// </summary>
       /// <returns></returns>
       public static int GetSysSoftRegedUnitNum()
       {
           int num = 0;
           string sqlcmd = "select RegInfo from Sys_RegInfo where UintName ='" + GarveVik.Base.Security.SoftReg.GetUnitLimitedPara() + "'";
           string regNumNow = string.Empty;
           IDbOperator dbOperator = DataBaseVar.GetGlobalDbOperator();
           regNumNow = dbOperator.QueryScalar(sqlcmd);
           regNumNow = regNumNow.Trim();
           if (regNumNow != string.Empty)
           {
               // The result stays 0 when the stored value is empty, when the decrypted text has no
               // second part, or when that part is not an integer.
               string[] regNumBoth = GarveVik.Base.Security.En_Decrypt.DecryptByDES(regNumNow).Split(new string[] { "$$$$" }, StringSplitOptions.None);
               if (regNumBoth.Length > 1)
               {
                   int.TryParse(regNumBoth[1], out num);
               }
           }
           return num;
       }
    }
}
