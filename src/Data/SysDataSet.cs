using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GarveVik.Data.SysManage
{
    /// <summary>
    /// Shared base of the subsystem's typed DataSets: one typed table, named as the database table.
    /// </summary>
    public abstract class SysDataSet : DataSet
    {
        protected SysDataSet(DataTable table)
        {
            DataSetName = GetType().Name;
            Tables.Add(table);
        }
    }

    /// <summary>
    /// Shared base of the typed tables. Columns are given as "Name" (text), "Name:decimal" or
    /// "Name:DateTime"; the primary key as the comma-separated names of its columns.
    /// </summary>
    public abstract class SysDataTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
    {
        protected SysDataTable(string tableName, string primaryKey, params string[] columns) : base(tableName)
        {
            foreach (string column in columns)
            {
                string[] nameType = column.Split(':');
                Type type = nameType.Length == 1 ? typeof(string) : nameType[1] == "decimal" ? typeof(decimal) : typeof(DateTime);
                Columns.Add(nameType[0], type);
            }
            PrimaryKey = primaryKey.Split(',').Select(name => Columns[name]).ToArray();
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        public IEnumerator<TRow> GetEnumerator()
        {
            return Rows.Cast<TRow>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);
        }

        protected override DataTable CreateInstance()
        {
            return (DataTable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Shared base of the typed rows: each property reads and writes the column of its own name.
    /// </summary>
    public abstract class SysDataRow : DataRow
    {
        protected SysDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>([CallerMemberName] string column = null)
        {
            object value = this[column];
            return value is DBNull ? default(T) : (T)value;
        }

        protected void Set(object value, [CallerMemberName] string column = null)
        {
            this[column] = value ?? DBNull.Value;
        }
    }
}
