/*
 * Runs SQL Server work using the first SysConfig row with type=1 from the local SQLite store,
 * which supplies server, database and login for each new connection. Plain overloads open their
 * own connection, hand it to MsSQLExcuteRepository and close it afterwards. Overloads that take a
 * SqlConnection and SqlTransaction leave opening, committing and closing to the caller. Entity
 * writes first read the table's column names with a zero-row query, then pass them to the
 * inherited BaseRepository builders, so only real columns appear in the generated INSERT or
 * UPDATE. GetMasterConn and GetConnectList work against the master database.
 */
using DataAccessService.IService;
using DataAccessService.Model;
using DataAccessService.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace DataAccessService.Service
{
    public class MsSqlService : BaseRepository, IMsSqlService
    {
        /// <summary>
        /// Both repositories are created once per service instance and shared by all its methods.
        /// </summary>
        MsSQLConnectRepository connectRepository = new MsSQLConnectRepository();
        MsSQLExcuteRepository excuteRepository = new MsSQLExcuteRepository();


        /// <summary>
        /// 获取连接
        /// </summary>
        /// <returns></returns>
        public SqlConnection GetConn()
        {
            // Any failure is printed to the console and turned into a null return, so callers must
            // check for null. This includes an empty config table (sys is null) and a refused
            // login.
            try
            {
                ISqliteService sqliteService = new SqliteService();
                List<SysConfig> list = sqliteService.GetList<SysConfig>("type=1");
                var sys = list.FirstOrDefault();

                // For example, Server db1 and DataBase Shop give Data Source=db1;Initial
                // Catalog=Shop plus the configured user and password.
                var connStr = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", sys.Server, sys.DataBase, sys.UserId, sys.Psw);
                var conn = connectRepository.GetConn(connStr);
                conn.Open();
                return conn;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// 获取master连接
        /// </summary>
        /// <returns></returns>
        public SqlConnection GetMasterConn()
        {
            try
            {
                ISqliteService sqliteService = new SqliteService();
                List<SysConfig> list = sqliteService.GetList<SysConfig>("type=1");
                var sys = list.FirstOrDefault();

                // Uses the same configuration row, but the catalog is always master.
                var connStr = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", sys.Server, "master", sys.UserId, sys.Psw);
                var conn = connectRepository.GetConn(connStr);
                conn.Open();
                return conn;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        public List<string> GetConnectList()
        {
            // There is no try here: a missing config row or a failed Open throws to the caller.
            ISqliteService sqliteService = new SqliteService();
            List<SysConfig> list = sqliteService.GetList<SysConfig>("type=1");
            var sys = list.FirstOrDefault();

            var connStr = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", sys.Server, "master", sys.UserId, sys.Psw);
            var conn = connectRepository.GetConn(connStr);
            conn.Open();

            // Lists the session ids connected to the configured database. The database name is
            // bound as @name.
            string sql = "SELECT spid FROM sysprocesses ,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name=@name";

            List<string> spids = new List<string>();
            try
            {

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@name", sys.DataBase);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // spid in sysprocesses is a smallint, hence GetInt16; each id is returned as
                    // text.
                    spids.Add(dr.GetInt16(0).ToString());
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // A failed query returns null rather than a partial list, and the finally block
                // still closes the connection.
                return null;
            }
            finally
            {
                conn.Close();
            }
            return spids;
        }

        #region 查询操作
        /// <summary>
        ///  查询sql语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<T> QueryList<T>(string sql)
        {
            SqlConnection conn = GetConn();
            List<T> list = excuteRepository.ExcuteQuerySQL<T>(conn, sql);
            if (conn != null)
                conn.Close();
            return list;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="whereClause">where 后的语句</param>
        /// <returns></returns>
        public List<T> GetList<T>(string whereClause)
        {
            SqlConnection conn = GetConn();

            // The table is named after T. With an empty whereClause, the text is select * from T
            // with no where.
            string sql = string.Format("select * from {0} {1} {2}", typeof(T).Name, string.IsNullOrEmpty(whereClause) ? "" : "where", whereClause);
            List<T> list = excuteRepository.ExcuteQuerySQL<T>(conn, sql);
            if (conn != null)
                conn.Close();
            return list;

        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet QuerySQL(string sql)
        {
            SqlConnection conn = GetConn();
            DataSet ds = excuteRepository.ExcuteQuerySQL(conn, sql);
            if (conn != null)
                conn.Close();
            return ds;
        }
        #endregion

        #region 执行

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExcuteSql(string sql)
        {
            SqlConnection conn = GetConn();
            SqlCommand cmd =
                   new SqlCommand(sql, conn);
            try
            {
                // With a null connection, ExecuteNonQuery throws and the catch returns false. So
                // false covers both connection failures and statement failures.
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExcuteSql(SqlConnection conn, SqlTransaction tran, string sql)
        {
            // The command is enlisted in tran. The connection stays open, and the caller commits
            // or rolls back.
            SqlCommand cmd = new SqlCommand(sql, conn, tran);
            try
            {
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        #endregion
        /// <summary>
        /// 添加实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item">实体</param>
        /// <returns></returns>
        public bool AddItem<T>(T item, string idField)
        {
            SqlConnection conn = GetConn();
            if (conn == null)
                return false;
            // Reads the real columns of the table named after T, so the insert skips properties
            // that have no column.
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            string sql = GetInsertSql(item, idField, tableColumns);
            bool success = excuteRepository.ExcuteSQL(conn, sql);
            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool AddItems<T>(List<T> items, string idField)
        {
            SqlConnection conn = GetConn();
            if (conn == null)
                return false;
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            StringBuilder sb = new StringBuilder();

            // All inserts are joined with semicolons and sent as one batch in a single call. An
            // empty items list gives an empty batch.
            foreach (var item in items)
            {
                string sql = GetInsertSql(item, idField, tableColumns);
                sb.Append(sql);
                sb.Append(";");
            }

            bool success = excuteRepository.ExcuteSQL(conn, sb.ToString());

            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 修改实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UpdateItem<T>(T item, string idField, string id)
        {
            SqlConnection conn = GetConn();
            if (conn == null)
                return false;
            List<string> tableColumns = GetColumnNames(conn, typeof(T).Name);
            // The generated text ends with where idField=@id, and the id is supplied here as a
            // parameter.
            var sql = GetUpdateSql(item, idField, id, tableColumns);

            bool success = excuteRepository.ExcuteSQL(conn, sql, new SqlParameter("@id", id));
            if (conn != null)
                conn.Close();
            return success;
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <returns></returns>
        public bool DeleteItem(string tableName, string idField, string id)
        {
            SqlConnection conn = GetConn();

            // The table and key column go into the text; only the id value is a parameter.
            string sql = string.Format("delete from {0} where {1}=@id", tableName, idField);
            bool success = excuteRepository.ExcuteSQL(conn, sql, new SqlParameter("@id", id));
            if (conn != null)
                conn.Close();
            return success;
        }


        /// <summary>
        /// 添加记录（开启事务）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem<T>(SqlConnection conn, SqlTransaction tran, T item, string idField)
        {
            // The transaction is passed to the column query as well. SqlClient requires a command
            // on a connection that has an open local transaction to carry that transaction.
            List<string> tableColumns = GetColumnNames(conn, tran, typeof(T).Name);
            string sql = GetInsertSql(item, idField, tableColumns);

            return excuteRepository.ExcuteSQL(conn, tran, sql);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <returns></returns>
        public bool DeleteItem(SqlConnection conn, SqlTransaction tran, string tableName, string idField, string id)
        {
            string sql = string.Format("delete from {0} where {1}=@id", tableName, idField);
            return excuteRepository.ExcuteSQL(conn, tran, sql, new SqlParameter("@id", id));
        }

        /// <summary>
        /// 修改实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UpdateItem<T>(SqlConnection conn, SqlTransaction tran, T item, string idField, string id)
        {
            List<string> tableColumns = GetColumnNames(conn, tran, typeof(T).Name);
            var sql = GetUpdateSql(item, idField, id, tableColumns);

            return excuteRepository.ExcuteSQL(conn, tran, sql, new SqlParameter("@id", id));
        }



        private List<string> GetColumnNames(SqlConnection conn, SqlTransaction tran, string tableName)
        {
            // where 1=2 matches no row, so the query returns only the table's schema, and the
            // column names are read from that.
            string sql = string.Format("select * from {0} where 1=2", tableName);
            DataSet ds = excuteRepository.ExcuteQuerySQL(conn, tran, sql);
            List<string> list = new List<string>();
            foreach (DataColumn dt in ds.Tables[0].Columns)
            {
                list.Add(dt.ColumnName);
            }
            return list;
        }

        /// <summary>
        /// Used by the non-transactional writes. It reads the column names on the connection those
        /// writes already opened.
        /// </summary>
        private List<string> GetColumnNames(SqlConnection conn, string tableName)
        {
            string sql = string.Format("select * from {0} where 1=2", tableName);
            DataSet ds = excuteRepository.ExcuteQuerySQL(conn, sql);
            List<string> list = new List<string>();
            foreach (DataColumn dt in ds.Tables[0].Columns)
            {
                list.Add(dt.ColumnName);
            }
            return list;
        }
         

        public List<T> ConvertDataSetToEntity<T>(DataSet dataSet)
        {
            // Delegates to the executor's converter rather than to the inherited ConvertToEntity.
            return excuteRepository.ConvertToEntity<T>(dataSet);
        }

    }
}
