/*
 * Runs MySQL work using the connection settings in the first SysConfig row with type 'MYSQL' in
 * the local SQLite store. Each plain method gets a fresh connection from GetConn, runs its
 * statement through MySQLExcuteRepository and closes the connection. Entity writes first read the
 * table's column names with a zero-row query, then let the repository build the INSERT or UPDATE
 * text. AddItems wraps its inserts in one transaction, so a single failure undoes the whole batch.
 */
using DataAccessService.IService;
using DataAccessService.Model;
using DataAccessService.Repository;
using DataAccessService.Repository.MySQL;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataAccessService.Service
{
    public class MySqlService : IMySqlService
    {
        MySQLExcuteRepository mySQLExcuteRepository = new MySQLExcuteRepository();

        public MySqlConnection GetConn()
        {
            MySQLConnectRepository repository = new MySQLConnectRepository();
            ISqliteService sqliteService = new SqliteService();
            // An empty config table leaves sys null, and the next line throws; nothing here
            // catches it.
            var list = sqliteService.GetList<SysConfig>("type='MYSQL'");
            var sys = list.FirstOrDefault();
            // The connection string sets charset=utf8 for the session.
            var connStr = string.Format("database={0};Password={1};User ID={2};server={3};charset=utf8", sys.DataBase, sys.Psw, sys.UserId, sys.Server);

            return repository.GetConn(connStr);
        }

        public DataSet QuerySQL(string sql)
        {
            MySqlConnection conn = GetConn();
            DataSet ds = mySQLExcuteRepository.ExcuteQuerySQL(conn, sql);
            if (conn != null)
                conn.Close();
            return ds;
        }

        public bool ExcuteSQL(string sql)
        {
            MySqlConnection conn = GetConn();
            bool success = mySQLExcuteRepository.ExcuteSQL(conn, sql);
            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 根据Sql查询实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <returns></returns>
        public T GetItem<T>(string sql)
        {
            MySqlConnection conn = GetConn();
            DataSet ds = mySQLExcuteRepository.ExcuteQuerySQL(conn, sql);
            if (conn != null)
                conn.Close();
            var list = mySQLExcuteRepository.ConvertToEntity<T>(ds);
            if (list.Any())
            {
                // SingleOrDefault throws if the query returned more than one row, so the SQL
                // should select at most one.
                return list.SingleOrDefault();
            }
            return default(T);
        }

        public List<T> GetList<T>(string sql)
        {
            MySqlConnection conn = GetConn();
            DataSet ds = mySQLExcuteRepository.ExcuteQuerySQL(conn, sql);
            if (conn != null)
                conn.Close();
            return mySQLExcuteRepository.ConvertToEntity<T>(ds);
        }

        public bool Add<T>(T item, string field)
        {
            MySqlConnection conn = GetConn();
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = mySQLExcuteRepository.GetInsertSql(item, field, tableColumns);
            // The connection used for the column lookup is closed before the insert runs.
            // ExcuteSQL then gets a new connection through GetConn.
            if (conn != null)
                conn.Close();

            return ExcuteSQL(sql);
        }

        public bool Add<T>(MySqlConnection conn, MySqlTransaction tran, T item, string field)
        {
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = mySQLExcuteRepository.GetInsertSql(item, field, tableColumns);

            // Runs within tran. The caller keeps ownership of the connection and the transaction.
            return mySQLExcuteRepository.ExcuteSQL(conn, tran, sql);
        }

        public bool Update<T>(T item, string field, string id)
        {
            MySqlConnection conn = GetConn();
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = mySQLExcuteRepository.GetUpdateSql(item, field, id, tableColumns);

            bool success = mySQLExcuteRepository.ExcuteSQL(conn, sql, new MySqlParameter("@id", id));
            if (conn != null)
                conn.Close();
            return success;
        }

        public bool AddItems<T>(List<T> items, string idField)
        {
            MySqlConnection conn = GetConn();
            if (conn == null)
                return false;
            // Items are inserted in order. The first failure rolls back every earlier insert and
            // returns false. An empty list commits nothing and returns true.
            using (var tran = conn.BeginTransaction())
            {
                foreach (var item in items)
                {
                    if (!Add(conn, tran, item, idField))
                    {
                        tran.Rollback();
                        conn.Close();
                        return false;
                    }
                }

                tran.Commit();
                conn.Close();
                return true;
            }
        }

        private List<string> GetColumnNames(MySqlConnection conn, string tableName)
        {
            // where 1=2 returns no rows, only the column schema of the table.
            string sql = string.Format("select * from {0} where 1=2", tableName);
            DataSet ds = mySQLExcuteRepository.ExcuteQuerySQL(conn, sql);
            List<string> list = new List<string>();
            foreach (DataColumn dt in ds.Tables[0].Columns)
            {
                list.Add(dt.ColumnName);
            }
            return list;
        }
    }
}
