// Stand-in for the maker's GarveVik.Base.DbLink.DataBaseVar: the globally set database and its operators.
namespace GarveVik.Base.DbLink
{
    public static class DataBaseVar
    {
        /// <summary>The kind of database whose SQL the methods send.</summary>
        public static DataBaseType GlobalDataBaseType = DataBaseType.MicrosoftSQLServer;

        /// <summary>The connection string of the global database; the caller sets it.</summary>
        public static string GlobalConnectionString;

        /// <summary>A new operator, with its own connection, on the global database.</summary>
        public static IDbOperator GetGlobalDbOperator()
        {
            return new MySqlDbOperator(GlobalConnectionString);
        }
    }
}
