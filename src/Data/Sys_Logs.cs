/*
 * Gives a one-table DataSet of log entries keyed by Id, with typed properties for all nine
 * columns. Rows come from NewSys_LogsRow, get their values through the properties, then join the
 * table through AddSys_LogsRow.
 */
using System;
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_Logs : SysDataSet
    {
        public Sys_Logs() : base(new Sys_LogsDataTable())
        {
        }

        public Sys_LogsDataTable _Sys_Logs
        {
            get { return (Sys_LogsDataTable)Tables[0]; }
        }

        public class Sys_LogsDataTable : SysDataTable<Sys_LogsRow>
        {
            /// <summary>
            /// RecDate takes the DateTime branch of the base column parser. Id is the only decimal
            /// column and the rest are text.
            /// </summary>
            public Sys_LogsDataTable() : base("Sys_Logs", "Id", "Id:decimal", "SubSystemName", "RecDate:DateTime", "UserID", "UserName", "OperateItem", "UserIP", "UserMAC", "UserMachine")
            {
            }

            /// <summary>
            /// NewRow returns a detached row with this schema. The cast holds because the base
            /// table builds every row as Sys_LogsRow.
            /// </summary>
            public Sys_LogsRow NewSys_LogsRow()
            {
                return (Sys_LogsRow)NewRow();
            }

            /// <summary>
            /// The row must have its Id set first, since the key column refuses DBNull. A repeated
            /// Id throws a ConstraintException.
            /// </summary>
            public void AddSys_LogsRow(Sys_LogsRow row)
            {
                Rows.Add(row);
            }
        }

        public class Sys_LogsRow : SysDataRow
        {
            internal Sys_LogsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reads 0 while the column is DBNull, as on a fresh row.
            /// </summary>
            public decimal Id
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            public string SubSystemName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// A DBNull date reads as DateTime.MinValue, the default of DateTime.
            /// </summary>
            public DateTime RecDate
            {
                get { return Get<DateTime>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Text getters return null for DBNull, and setting null writes DBNull.
            /// </summary>
            public string UserID
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string UserName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string OperateItem
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Stored as plain text.
            /// </summary>
            public string UserIP
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string UserMAC
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string UserMachine
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
