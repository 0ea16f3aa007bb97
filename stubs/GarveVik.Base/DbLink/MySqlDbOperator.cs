// Stand-in for the maker's database operator: IDbOperator over MariaDB (in place of SQL Server) through
// MySqlConnector, with NoBackslashEscapes. Each operator has its own connection; T-SQL forms MariaDB
// lacks go through TSqlRewriter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace GarveVik.Base.DbLink
{
    public class MySqlDbOperator : IDbOperator
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, bool>> DbColumns =
            new ConcurrentDictionary<string, Dictionary<string, bool>>(StringComparer.OrdinalIgnoreCase);

        private readonly string connectionString;
        private MySqlConnection connection;
        private MySqlTransaction transaction;

        public MySqlDbOperator(string connectionString)
        {
            // SQL Server keeps a backslash in quoted text as it is; the server runs with
            // NO_BACKSLASH_ESCAPES, and the client must not double the backslash of a parameter.
            this.connectionString = new MySqlConnectionStringBuilder(connectionString) { NoBackslashEscapes = true }.ConnectionString;
        }

        public void BeginTransaction()
        {
            if (transaction != null)
            {
                return;
            }
            connection = new MySqlConnection(connectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public void EndTransaction(bool commit)
        {
            if (transaction == null)
            {
                return;
            }
            try
            {
                if (commit) transaction.Commit(); else transaction.Rollback();
            }
            finally
            {
                transaction.Dispose();
                connection.Dispose();
                transaction = null;
                connection = null;
            }
        }

        public string QueryScalar(string sql)
        {
            object value = Scalar(sql);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public T QueryScalar<T>(string sql)
        {
            object value = Scalar(sql);
            if (value == null)
            {
                return default(T);
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public DataSet Read(string sql)
        {
            return Fill(new DataSet(), "Table", sql, null, 0, 0);
        }

        public DataSet Read(string sql, int startRec, int recNum)
        {
            return Fill(new DataSet(), "Table", sql, null, startRec, recNum);
        }

        public T Read<T>(string tableName, string sql) where T : DataSet, new()
        {
            return Fill(NewDataSet<T>(), tableName, sql, null, 0, 0);
        }

        public T Read<T>(string tableName, string sql, int startRec, int recNum) where T : DataSet, new()
        {
            return Fill(NewDataSet<T>(), tableName, sql, null, startRec, recNum);
        }

        public T Read<T>(string tableName, string sql, object[] parameters) where T : DataSet, new()
        {
            return Fill(NewDataSet<T>(), tableName, sql, parameters, 0, 0);
        }

        public T Read<T>(string[] tableNames, string[] sqls) where T : DataSet, new()
        {
            T ds = NewDataSet<T>();
            for (int i = 0; i < tableNames.Length; i++)
            {
                if (tableNames[i] != null && sqls[i] != null)
                {
                    Fill(ds, tableNames[i], sqls[i], null, 0, 0);
                }
            }
            return ds;
        }

        public TRow DataRowRead<TDs, TRow>(string tableName, string sql) where TDs : DataSet, new() where TRow : DataRow
        {
            DataTable table = Read<TDs>(tableName, sql).Tables[tableName];
            return table.Rows.Count == 0 ? null : (TRow)table.Rows[0];
        }

        public bool ExcuteCommand(string sql)
        {
            return ExcuteCommands(new[] { sql });
        }

        public bool ExcuteCommands(string[] sqls)
        {
            return Run(() =>
            {
                foreach (string sql in sqls)
                {
                    Command(TSqlRewriter.Rewrite(sql), null).ExecuteNonQuery();
                }
                return true;
            });
        }

        /// <summary>Writes every table's changed rows to the database table of that name, by primary key.</summary>
        public bool Update<T>(T ds) where T : DataSet
        {
            Run(() =>
            {
                foreach (DataTable table in ds.Tables)
                {
                    foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Unchanged).ToArray())
                    {
                        UpdateRow(row, Columns(table.TableName));
                    }
                }
                return true;
            });
            ds.AcceptChanges();
            return true;
        }

        private void UpdateRow(DataRow row, Dictionary<string, bool> dbColumns)
        {
            DataRowVersion original = DataRowVersion.Original;
            List<DataColumn> columns = row.Table.Columns.Cast<DataColumn>().Where(c => dbColumns.ContainsKey(c.ColumnName)).ToList();
            List<DataColumn> keys = columns.Where(c => dbColumns[c.ColumnName]).ToList();
            List<object> values = new List<object>();
            Func<object, string> p = value => { values.Add(value); return "@p" + (values.Count - 1); };
            Func<DataColumn, string> keyMatch = c => "`" + c.ColumnName + "` = " + p(row[c, original]);
            string table = "`" + row.Table.TableName.ToLowerInvariant() + "`";
            string sql;
            switch (row.RowState)
            {
                case DataRowState.Added:
                    List<DataColumn> given = columns.Where(c => row[c] != DBNull.Value).ToList();
                    sql = "INSERT INTO " + table + " (" + string.Join(", ", given.Select(c => "`" + c.ColumnName + "`"))
                        + ") VALUES (" + string.Join(", ", given.Select(c => p(row[c]))) + ")";
                    break;
                case DataRowState.Modified:
                    sql = "UPDATE " + table + " SET " + string.Join(", ", columns.Select(c => "`" + c.ColumnName + "` = " + p(row[c])))
                        + " WHERE " + string.Join(" AND ", keys.Select(keyMatch));
                    break;
                case DataRowState.Deleted:
                    sql = "DELETE FROM " + table + " WHERE " + string.Join(" AND ", keys.Select(keyMatch));
                    break;
                default:
                    return;
            }
            Command(sql, values.ToArray()).ExecuteNonQuery();
        }

        /// <summary>The database table's columns, each with whether it is part of the primary key.</summary>
        private Dictionary<string, bool> Columns(string tableName)
        {
            return DbColumns.GetOrAdd(connectionString + "|" + tableName, _ =>
            {
                Dictionary<string, bool> columns = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                MySqlCommand command = Command("SELECT COLUMN_NAME, COLUMN_KEY FROM information_schema.COLUMNS "
                    + "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0", new object[] { tableName.ToLowerInvariant() });
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns[reader.GetString(0)] = reader.GetString(1) == "PRI";
                    }
                }
                if (columns.Count == 0)
                {
                    throw new InvalidOperationException("No database table " + tableName);
                }
                return columns;
            });
        }

        private static T NewDataSet<T>() where T : DataSet, new()
        {
            // Queries may leave out key columns or repeat rows; the caller's checks decide what it needs.
            T ds = new T();
            ds.EnforceConstraints = false;
            return ds;
        }

        private T Fill<T>(T ds, string tableName, string sql, object[] parameters, int startRec, int recNum) where T : DataSet
        {
            return Run(() =>
            {
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(Command(TSqlRewriter.Rewrite(sql), parameters)))
                {
                    if (recNum > 0) adapter.Fill(ds, startRec, recNum, tableName);
                    else adapter.Fill(ds, tableName);
                }
                return ds;
            });
        }

        private object Scalar(string sql)
        {
            object value = Run(() => Command(TSqlRewriter.Rewrite(sql), null).ExecuteScalar());
            return value == DBNull.Value ? null : value;
        }

        private MySqlCommand Command(string sql, object[] parameters)
        {
            MySqlCommand command = new MySqlCommand(sql, connection, transaction);
            for (int i = 0; parameters != null && i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>Runs work on the transaction's connection, or on a connection opened for it alone.</summary>
        private TResult Run<TResult>(Func<TResult> work)
        {
            if (transaction != null)
            {
                try
                {
                    return work();
                }
                catch (MySqlException)
                {
                    // A database error ends the transaction, so that no locks outlive the failed work.
                    EndTransaction(false);
                    throw;
                }
            }
            connection = new MySqlConnection(connectionString);
            try
            {
                connection.Open();
                return work();
            }
            finally
            {
                connection.Dispose();
                connection = null;
            }
        }
    }
}
