/*
 * Declares the SQLite data access contract. Reads return typed lists and writes return a bool,
 * with plain and transactional overloads. ExcuteSql always needs a caller-supplied connection, so
 * raw statements run on whatever connection and transaction the caller opened.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace DataAccessService.IService
{
    public interface ISqliteService
    {
        SQLiteConnection GetConn();
        List<T> GetList<T>(string whereClause);
        List<T> QueryList<T>(string sql);
        bool AddItem<T>(T item, string idField);
        bool AddItem<T>(SQLiteConnection conn,SQLiteTransaction tran, T item, string idField);
        bool UpdateItem<T>(T item, string idField, string id);
        bool UpdateItem<T>(SQLiteConnection conn,SQLiteTransaction tran, T item, string idField, string id);
        bool DeleteItem(string tableName, string idField, string id);
        bool DeleteItem(SQLiteConnection conn,SQLiteTransaction tran, string tableName, string idField, string id);
        bool ExcuteSql(SQLiteConnection conn, string sql);
        bool ExcuteSql(SQLiteConnection conn,SQLiteTransaction tran,string sql);
       
    }
}
