/*
 * Reads and writes the user-to-role links in Sys_FunroleUserRelation, building SQL as text with
 * string values passed through EscapeSql and unit ids through SqlInteger. SaveFunroleUserRelation
 * opens a transaction and, for NewDialog, hands its own operator to DelByRoleid so the delete and
 * the dataset update close in the same EndTransaction call. The two query methods start from
 * "where 1=1" and append an " AND ..." clause for each filter argument that is not null or empty.
 */
using System;
using System.Globalization;
using System.Text;
using GarveVik.Base.DbLink;

namespace GarveVik.Biz.SysManage.Methods
{
    /// <summary>
    ///用户功能单位关系操作管理业务逻辑类
    /// </summary>
    public class FunroleUserRelationMethod
    {

        /// <summary>
        /// 保存用户功能单位关系
        /// </summary>
        /// <param name="dialogmanner">操作类型</param>
        /// <param name="dsFunroleUserRelation">需要保存的dataset</param>
        /// <param name="userid">用户Id</param>
        /// <param name="roleid">角色Id</param>
        /// <returns></returns>
        public static bool SaveFunroleUserRelation(GarveVik.Base.Enumerate.DialogManner dialogmanner, Data.SysManage.Sys_FunroleUserRelation dsFunroleUserRelation, string userid, string roleid)
        {
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            bool result = false;
            // The null test comes first and || short-circuits, so a null dataset throws here
            // instead of failing on Tables[0]; an empty first table throws too, and in both cases
            // no transaction has been opened yet.
            if ((dsFunroleUserRelation ==null)||(dsFunroleUserRelation.Tables[0].Rows.Count < 1))
            {
                throw new Exception("不能保存空的数据行");
            }
            // The old relation rows are deleted in the same transaction, so a failed update keeps them.
            dataOp.BeginTransaction();
            // Only NewDialog deletes the existing rows for the roleid and userid pair before the
            // update, so the dataset replaces them; DirectSave and any other value update without
            // deleting.
            switch (dialogmanner)
            {
                case GarveVik.Base.Enumerate.DialogManner.DirectSave:
                    break;
                case GarveVik.Base.Enumerate.DialogManner.NewDialog:
                    DelByRoleid(roleid,userid,dataOp);
                    break;
            }
            result = dataOp.Update<Data.SysManage.Sys_FunroleUserRelation>(dsFunroleUserRelation);
            dataOp.EndTransaction(result);
            return result;
        }

        /// <summary>
        /// 根据传入的roleid删除人员关系
        /// </summary>
        /// <param name="roleid">角色Id</param>
        /// <param name="dataOp">调用方的数据库操作对象(加入其事务),为空时自建</param>
        /// <returns></returns>
        public static bool DelByRoleid(string roleid, string userid, IDbOperator dataOp = null)
        {
            // With no operator passed, the delete runs on the one GetGlobalDbOperator returns.
            dataOp = dataOp ?? DataBaseVar.GetGlobalDbOperator();
            string strSql = string.Empty;
            // Both columns must match, so only that user's link to that role is removed; quotes
            // are doubled first, e.g. a userid O'Hara is written as 'O''Hara'.
            strSql = "DELETE FROM Sys_FunroleUserRelation WHERE roleid = '" + EscapeSql(roleid) + "' and userid='"+EscapeSql(userid)+"'";
            bool result = dataOp.ExcuteCommand(strSql);
            return result;
        }

        /// <summary>
        /// 更加传入角色Id查询角色人员信息
        /// </summary>
        /// <param name="roleid"></param>
        /// <returns></returns>
        public static Data.SysManage.Sys_FunroleUserRelation GetFunroleUserRelationByRoleid(string roleid, string userid, string unitid)
        {
            StringBuilder sqlStr = new StringBuilder();
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string sqlCondition = "";
            
            // Because the base query ends in "where 1=1", each filter can be appended as " AND
            // ..." in any combination; with roleid, userid and unitid all empty, every relation
            // row that joins to a user and a unit is returned.
            if (!string.IsNullOrEmpty(roleid))
            {
                sqlCondition = sqlCondition + " AND f.roleid = '" + EscapeSql(roleid) + "'";
                
            }
            if (!string.IsNullOrEmpty(userid))
            {
                sqlCondition = sqlCondition + " AND f.userid = '" + EscapeSql(userid) + "'";

            }
            if (!string.IsNullOrEmpty(unitid))
            {
                // The unit filter matches the given unit and every enabled unit whose UNITSYSCODE
                // starts with its code, e.g. code 001 also matches 00103; SQL Server joins the
                // strings with + and Oracle with ||, and any other database type adds no unit
                // filter. SqlInteger throws when unitid is not a whole number.
                switch (DataBaseVar.GlobalDataBaseType)
                {
                    case DataBaseType.MicrosoftSQLServer:
                        sqlCondition = sqlCondition + @" AND a.unitid =SOME
                        ( SELECT UNITID FROM SYS_UNIT  WHERE UNITSYSCODE 
                         LIKE ''+(SELECT UNITSYSCODE FROM SYS_UNIT WHERE unitid="+SqlInteger(unitid)+@" AND ENABLE=1)+'%' AND ENABLE=1) ";
                        break;
                    case DataBaseType.Oracle:
                        sqlCondition = sqlCondition + @" AND a.unitid =SOME
                        ( SELECT UNITID FROM SYS_UNIT  WHERE UNITSYSCODE 
                         LIKE ''||(SELECT UNITSYSCODE FROM SYS_UNIT WHERE unitid=" + SqlInteger(unitid) + @" AND ENABLE=1)||'%' AND ENABLE=1) ";
                        break;
                }
            }
           
            // Inner joins to SYS_USER and SYS_UNIT drop relation rows whose user, or that user's
            // unit, has no match, and unitname comes from the user's unit rather than from the
            // relation row.
            sqlStr.Append(string.Format(@"select f.*,a.USERNAME,u.unitname from Sys_FunroleUserRelation f
                join SYS_USER a on f.userid=a.USERID
                join SYS_UNIT u on u.unitid=a.unitid where 1=1"));
            sqlStr.Append(sqlCondition);
            Data.SysManage.Sys_FunroleUserRelation FunroleUserRelation = new Data.SysManage.Sys_FunroleUserRelation();
            // The new instance only supplies the table name; Read's result replaces it and is
            // returned as is.
            FunroleUserRelation = dataOp.Read<Data.SysManage.Sys_FunroleUserRelation>(FunroleUserRelation._Sys_FunroleUserRelation.TableName, sqlStr.ToString());
            return FunroleUserRelation;
        }



        /// <summary>
        /// 查询数据库里可用的人员列表
        /// </summary>
        /// <param name="roleid">角色Id</param>
        /// <param name="unitid">单位Id</param>
        /// <param name="deptid">部门Id</param>
        /// <returns></returns>
        public static Data.SysManage.Sys_Person GetPerson(string roleid, string unitid, string deptid)
        {
            StringBuilder sqlStr = new StringBuilder();
            IDbOperator dataOp = DataBaseVar.GetGlobalDbOperator();
            string sqlCondition = "";

            if (!string.IsNullOrEmpty(unitid))
            {
                sqlCondition = sqlCondition + " AND unitid = '" + EscapeSql(unitid) + "'";

            }
            if (!string.IsNullOrEmpty(deptid))
            {
                sqlCondition = sqlCondition + " AND deptid = '" + EscapeSql(deptid) + "'";

            }
            // Persons already linked to roleid, where the relation's userid equals the personid,
            // are left out, so the list holds only people not yet given that role; the unit and
            // dept filters are appended after it.
            sqlStr.Append(string.Format(@"select personid,personname from sys_person where personid not in (select userid as personid from Sys_FunroleUserRelation where roleid='"+EscapeSql(roleid)+"')"));
            sqlStr.Append(sqlCondition);
            Data.SysManage.Sys_Person Person = new Data.SysManage.Sys_Person();
            Person = dataOp.Read<Data.SysManage.Sys_Person>(Person._Sys_Person.TableName, sqlStr.ToString());
            return Person;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return null;
            // Doubling each single quote keeps the value inside its quoted literal, e.g. a'b
            // becomes a''b; a null value stays null.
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
            // Whitespace around the text and a leading sign are accepted, so " 42 " yields 42 and
            // -7 yields -7; decimals, separators, empty text or values beyond long range throw.
            if (value == null || !long.TryParse(value.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
                throw new Exception("单位ID格式不正确!");
            return number.ToString(CultureInfo.InvariantCulture);
        }

    }
}
