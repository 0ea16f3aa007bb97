/*
 * Gives a one-table DataSet of parameter values keyed by subsystem, parameter name and UnitID. It
 * adds typed create, add and lookup helpers.
 */
using System.Data;

namespace GarveVik.Data.SysManage
{
    public class Sys_ParaSetting : SysDataSet
    {
        public Sys_ParaSetting() : base(new Sys_ParaSettingDataTable())
        {
        }

        public Sys_ParaSettingDataTable _Sys_ParaSetting
        {
            get { return (Sys_ParaSettingDataTable)Tables[0]; }
        }

        public class Sys_ParaSettingDataTable : SysDataTable<Sys_ParaSettingRow>
        {
            /// <summary>
            /// One ParaName can have a separate value per subsystem and unit, since all three
            /// columns form the key.
            /// </summary>
            public Sys_ParaSettingDataTable() : base("Sys_ParaSetting", "SubSysName,ParaName,UnitID", "SubSysName", "ParaName", "UnitID:decimal", "ParaValue")
            {
            }

            /// <summary>
            /// Gives a detached row that must be filled, including all three key columns, before
            /// AddSys_ParaSettingRow.
            /// </summary>
            public Sys_ParaSettingRow NewSys_ParaSettingRow()
            {
                return (Sys_ParaSettingRow)NewRow();
            }

            /// <summary>
            /// A repeated key triple throws a ConstraintException.
            /// </summary>
            public void AddSys_ParaSettingRow(Sys_ParaSettingRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The array order must match the key order SubSysName, ParaName, UnitID. Find returns
            /// null when no row matches, and text compares case-insensitively under the table
            /// default. For example, ("A","B",1) also finds a row stored as ("a","b",1).
            /// </summary>
            public Sys_ParaSettingRow FindBySubSysNameParaNameUnitID(string subSysName, string paraName, decimal unitID)
            {
                return (Sys_ParaSettingRow)Rows.Find(new object[] { subSysName, paraName, unitID });
            }
        }

        public class Sys_ParaSettingRow : SysDataRow
        {
            internal Sys_ParaSettingRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string SubSysName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            public string ParaName
            {
                get { return Get<string>(); }
                set { Set(value); }
            }

            /// <summary>
            /// DBNull reads as 0.
            /// </summary>
            public decimal UnitID
            {
                get { return Get<decimal>(); }
                set { Set(value); }
            }

            /// <summary>
            /// Reads null for DBNull.
            /// </summary>
            public string ParaValue
            {
                get { return Get<string>(); }
                set { Set(value); }
            }
        }
    }
}
