/*
 * Declares the SQL Server data access contract. Reads return typed lists or a DataSet, and writes
 * return a bool. Each write has two forms: one without connection arguments, and one that takes a
 * caller-supplied SqlConnection and SqlTransaction so several writes can commit or roll back
 * together.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataAccessService.IService
{
    public interface IMsSqlService
    {
        SqlConnection GetConn();
        SqlConnection GetMasterConn();
        List<string> GetConnectList();
        List<T> QueryList<T>(string sql);
        List<T> GetList<T>(string whereClause);
        DataSet QuerySQL(string sql);
        bool ExcuteSql(string sql);
        /// <summary>
        /// Pass the same conn and tran to each of these overloads so the writes share one
        /// transaction.
        /// </summary>
        bool ExcuteSql(SqlConnection conn,SqlTransaction tran,string sql);
        bool AddItem<T>(T item, string idField);
        bool AddItems<T>(List<T> items, string idField);
        bool AddItem<T>(SqlConnection conn, SqlTransaction tran, T item, string idField);
        bool UpdateItem<T>(T item, string idField, string id);
        bool UpdateItem<T>(SqlConnection conn, SqlTransaction tran, T item, string idField, string id);
        bool DeleteItem(string tableName, string idField, string id);
        bool DeleteItem(SqlConnection conn, SqlTransaction tran, string tableName, string idField, string id);
        List<T> ConvertDataSetToEntity<T>(DataSet dataSet);
    }
}
