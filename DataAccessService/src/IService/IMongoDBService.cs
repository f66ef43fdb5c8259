/*
 * Declares a MongoDB data access contract in which callers pass raw query text, where clauses, or
 * entities together with the name of their id field, and get typed lists, a DataSet or a bool
 * success flag back.
 */
using System.Collections.Generic;
using System.Data;
using MongoDB.Driver;

namespace DataAccessService.IService
{
    public interface IMongoDBService
    {
        MongoDatabase GetConn();
        List<T> QueryList<T>(string sql);
        List<T> GetList<T>(string whereClause);
        DataSet QuerySQL(string sql);
        bool ExcuteSql(string sql);
        bool AddItem<T>(T item, string idField);
        bool AddItems<T>(List<T> items,string idField);
        bool UpdateItem<T>(T item, string idField, string id);
        bool DeleteItem(string tableName, string whereClause);
        List<T> ConvertDataSetToEntity<T>(DataSet dataSet);
    }
}
