// Stand-in for the maker's GarveVik.Base.DbLink.IDbOperator: the database operations the methods call.
using System.Data;

namespace GarveVik.Base.DbLink
{
    public interface IDbOperator
    {
        void BeginTransaction();
        void EndTransaction(bool commit);
        string QueryScalar(string sql);
        T QueryScalar<T>(string sql);
        DataSet Read(string sql);
        DataSet Read(string sql, int startRec, int recNum);
        T Read<T>(string tableName, string sql) where T : DataSet, new();
        T Read<T>(string tableName, string sql, int startRec, int recNum) where T : DataSet, new();
        T Read<T>(string tableName, string sql, object[] parameters) where T : DataSet, new();
        T Read<T>(string[] tableNames, string[] sqls) where T : DataSet, new();
        TRow DataRowRead<TDs, TRow>(string tableName, string sql) where TDs : DataSet, new() where TRow : DataRow;
        bool ExcuteCommand(string sql);
        bool ExcuteCommands(string[] sqls);
        bool Update<T>(T ds) where T : DataSet;
    }
}
