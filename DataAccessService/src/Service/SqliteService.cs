/*
 * Reads and writes the local SQLite store, which also holds the SysConfig rows the SQL Server and
 * MySQL services read for their connection settings. Each plain method gets a connection from
 * SqliteConnectRepository, builds and runs its statement, then closes the connection. Entity
 * writes first read the table's column names with a zero-row query, then use the inherited
 * BaseRepository builders. Overloads that take a SQLiteConnection and SQLiteTransaction run inside
 * the caller's transaction and leave the connection open.
 */
using DataAccessService.IService;
using DataAccessService.Model;
using DataAccessService.Repository;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Linq;

namespace DataAccessService.Service
{
    public class SqliteService : BaseRepository, ISqliteService
    {
        SqliteExcuteRepository sqliteExcuteRepository = new SqliteExcuteRepository();

        public SQLiteConnection GetConn()
        {
            // A new connect repository is made on every call.
            SqliteConnectRepository sqliteConnectRepository = new SqliteConnectRepository();
            return sqliteConnectRepository.GetConn();
        }


        public List<T> GetList<T>(string whereClause)
        {
            SQLiteConnection conn = GetConn();
            // GetList<SysConfig>("type=1") gives select * from SysConfig where type=1; an empty
            // clause gives select * from SysConfig.
            string sql = string.Format("select * from {0} {1}", typeof(T).Name, string.IsNullOrEmpty(whereClause) ? "" : "where " + whereClause);
            List<T> list = sqliteExcuteRepository.ExcuteQuerySQL<T>(conn, sql);
            if (conn != null)
                conn.Close();
            return list;
        }


        public bool AddItem<T>(T item, string idField)
        {
            SQLiteConnection conn = GetConn();
            // Column names come from the live table, so properties without a column are left out
            // of the insert.
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = GetInsertSql(item, idField, tableColumns);

            bool success = sqliteExcuteRepository.ExcuteSQL(conn, sql);
            conn.Close();
            return success;
        }

        public bool UpdateItem<T>(T item, string idField, string id)
        {
            SQLiteConnection conn = GetConn();
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = GetUpdateSql(item, idField, id, tableColumns);

            // The id is bound as @id, matching the where clause that GetUpdateSql appends.
            bool success = sqliteExcuteRepository.ExcuteSQL(conn, sql, new SQLiteParameter("@id", id));
            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="idField">id字段</param>
        /// <param name="id">id值</param>
        /// <returns></returns>
        public bool DeleteItem(string tableName, string idField, string id)
        {
            SQLiteConnection conn = GetConn();

            // Only the id value is a parameter; tableName and idField go into the text.
            string sql = string.Format("delete from {0} where {1}=@id", tableName, idField);
            bool success = sqliteExcuteRepository.ExcuteSQL(conn, sql, new SQLiteParameter("@id", id));
            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 执行sql语句 
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExcuteSql(SQLiteConnection conn, string sql)
        {
            // This overload closes the connection it was given once the statement has run, so the
            // caller gets it back closed.
            bool success = sqliteExcuteRepository.ExcuteSQL(conn, sql);
            if (conn != null)
                conn.Close();
            return success;
        }


        public bool AddItem<T>(SQLiteConnection conn, SQLiteTransaction tran, T item, string idField)
        {
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = GetInsertSql(item, idField, tableColumns);

            // Runs within tran and leaves the connection open for the caller to commit or roll
            // back.
            return sqliteExcuteRepository.ExcuteSQL(conn, tran, sql);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <returns></returns>
        public bool DeleteItem(SQLiteConnection conn, SQLiteTransaction tran, string tableName, string idField, string id)
        {
            string sql = string.Format("delete from {0} where {1}=@id", tableName, idField);
            return sqliteExcuteRepository.ExcuteSQL(conn, tran, sql, new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// 修改实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UpdateItem<T>(SQLiteConnection conn, SQLiteTransaction tran, T item, string idField, string id)
        {

            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            var sql = GetUpdateSql(item, idField, id, tableColumns);

            return sqliteExcuteRepository.ExcuteSQL(conn, tran, sql, new SQLiteParameter("@id", id));
        }

        private List<string> GetColumnNames(SQLiteConnection conn, string tableName)
        {
            // where 1=2 selects no row, so only the table's columns come back.
            string sql = string.Format("select * from {0} where 1=2", tableName);
            DataSet ds = sqliteExcuteRepository.ExcuteQuerySQL(conn, sql);
            List<string> list = new List<string>();
            foreach (DataColumn dt in ds.Tables[0].Columns)
            {
                list.Add(dt.ColumnName);
            }
            return list;
        }

        /// <summary>
        ///  查询sql语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<T> QueryList<T>(string sql)
        {
            var conn = GetConn();
            // Returns whatever the executor maps from the query; the connection is closed
            // afterwards.
            var list = sqliteExcuteRepository.ExcuteQuerySQL<T>(conn, sql);
            if (conn != null)
                conn.Close();
            return list;
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExcuteSql(SQLiteConnection conn, SQLiteTransaction tran, string sql)
        {
            // Neither commits nor closes; the transaction and the connection stay with the caller.
            return sqliteExcuteRepository.ExcuteSQL(conn, tran, sql);
        }
    }
}
