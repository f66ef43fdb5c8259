/*
 * Declares the MySQL data access contract: raw SQL goes in, and a DataSet, one typed item, a typed
 * list or a bool success flag comes out; Update selects rows by a field and value pair.
 */
using DataAccessService.Model;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
namespace DataAccessService.IService
{
    public interface IMySqlService
    {
        MySqlConnection GetConn();
        DataSet QuerySQL(string sql);
        T GetItem<T>(string sql);
        List<T> GetList<T>(string sql);
        bool Add<T>(T item, string idField);
        bool AddItems<T>(List<T> items, string idField);
        bool Update<T>(T item, string field, string value);
        bool ExcuteSQL(string sql);
    }
}
