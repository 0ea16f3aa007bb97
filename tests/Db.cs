/*
 * Base class for the database tests. Its static constructor points the program's global database
 * settings at a test server and records the schema's base tables once. Each test's constructor
 * then empties every recorded table, so a test sees only the rows it lays out itself. The helpers
 * open a new connection on every call, apart from any operator the methods under test use. The
 * assembly attribute runs the tests one at a time, because they all share one database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GarveVik.Base.DbLink;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarveVik.Biz.SysManage.Tests
{
    /// <summary>
    /// The database that db/start.sh starts (SYSMANAGE_DB overrides the connection), emptied before each test.
    /// </summary>
    public abstract class DbTest
    {
        /// <summary>
        /// This list is filled once, by the static constructor, with table names exactly as
        /// information_schema reports them; every later test reuses it.
        /// </summary>
        private static readonly List<string> Tables = new List<string>();

        static DbTest()
        {
            DataBaseVar.GlobalDataBaseType = DataBaseType.MicrosoftSQLServer;
            // When SYSMANAGE_DB is not set, the tests fall back to this local connection string.
            // The methods under test read the same global value.
            DataBaseVar.GlobalConnectionString = Environment.GetEnvironmentVariable("SYSMANAGE_DB")
                ?? "Server=127.0.0.1;Port=3307;Database=sysmanage;User ID=root";
            using (MySqlConnection connection = Open())
            using (MySqlDataReader reader = new MySqlCommand("SELECT TABLE_NAME FROM information_schema.TABLES "
                + "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE'", connection).ExecuteReader())
            {
                while (reader.Read()) Tables.Add(reader.GetString(0));
            }
        }

        protected DbTest()
        {
            // The deletes run in list order with nothing to order them by foreign keys. If any
            // delete fails, the exception leaves the constructor and the test fails before its
            // body runs. An empty list runs no statements.
            Exec(Tables.ConvertAll(t => "DELETE FROM " + t).ToArray());
        }

        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(DataBaseVar.GlobalConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>Runs the statements that lay out a test's rows.</summary>
        protected static void Exec(params string[] sqls)
        {
            using (MySqlConnection connection = Open())
            {
                // All statements share one connection but no transaction, so each one commits on
                // its own before the next starts.
                foreach (string sql in sqls) new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>A column's values as text, in row order.</summary>
        protected static string[] Values(DataTable table, string column)
        {
            // Convert.ToString turns DBNull into an empty string. A row with a null astnum
            // therefore compares as "", not as null.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
        }

        /// <summary>A column's values as text, sorted.</summary>
        protected static string[] Sorted(DataTable table, string column)
        {
            // The sort is ordinal, so it compares characters, not numbers: "12" comes before "13",
            // but "100" would come before "9".
            return Values(table, column).OrderBy(v => v, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Runs a save while every insert into the table fails; gives what the save threw.</summary>
        protected static Exception FailingInserts(string table, Action save)
        {
            // SIGNAL SQLSTATE '45000' makes every row insert into the table fail with a database
            // error. Because the trigger name is fixed, only one such trigger can exist at a time.
            Exec("CREATE TRIGGER fail_insert BEFORE INSERT ON " + table + " FOR EACH ROW SIGNAL SQLSTATE '45000'");
            try
            {
                // Record.Exception gives null when the save completes without throwing.
                return Record.Exception(save);
            }
            finally
            {
                // Dropping the trigger in finally matters because the per-test cleanup deletes
                // rows only. A trigger left behind would make every later insert into that table
                // fail.
                Exec("DROP TRIGGER fail_insert");
            }
        }

        /// <summary>No connection is left inside a transaction.</summary>
        protected static void AssertNoOpenTransaction()
        {
            // INNODB_TRX lists open transactions across the whole server, so a transaction still
            // open on any connection makes the count differ from "0".
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM information_schema.INNODB_TRX"));
        }

        protected static string Scalar(string sql)
        {
            using (MySqlConnection connection = Open())
            {
                // ExecuteScalar gives null when the query returns no row, and Convert.ToString
                // turns that into "". The tests rely on this to check that a row is gone.
                return Convert.ToString(new MySqlCommand(sql, connection).ExecuteScalar());
            }
        }
    }
}
