/*
 * Runs MySQL statements and queries on a caller-supplied connection, optionally inside a
 * MySqlTransaction, and inherits ConvertToEntity from BaseRepository. Errors are printed to the
 * console and never rethrown. Unlike the SQL Server and SQLite counterparts, queries here avoid
 * null results: generic queries return an empty list on failure, and DataSet queries substitute a
 * placeholder table when nothing was filled.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using DataAccessService.Model;
using System.Data;



namespace DataAccessService.Repository.MySQL
{
    public class MySQLExcuteRepository:BaseRepository
    {
        /// <summary>
        /// Returns false on any error, including a closed connection or bad SQL. The 60-second
        /// timeout is set only in this non-transactional overload.
        /// </summary>
        public bool ExcuteSQL(MySqlConnection conn, string sql, params MySqlParameter[] parameters)
        {
            try
            {
                MySqlCommand sqlComm = new MySqlCommand(sql, conn);
                sqlComm.Parameters.AddRange(parameters);
                sqlComm.CommandTimeout = 60;
                sqlComm.ExecuteNonQuery();
                return true;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

        }
        /// <summary>
        /// result starts as an empty list, so a failed fill or conversion returns that empty list
        /// rather than null.
        /// </summary>
        public List<T> ExcuteQuerySQL<T>(MySqlConnection conn, string sql)
        {
            var result = new List<T>();
            try
            {
                DataSet ds = new DataSet();
                MySqlCommand sqlComm = new MySqlCommand(sql, conn);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlComm);
                adapter.Fill(ds);
                result = ConvertToEntity<T>(ds);
                return result;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return result;
            }
        }
        /// <summary>
        /// On failure, or when the statement returns no result set (for example an UPDATE), ds has
        /// no tables. It is then replaced by one table with one unnamed column and a single row
        /// holding 0, so Tables[0].Rows[0][0] is always readable and gives 0 in that case.
        /// </summary>
        public DataSet ExcuteQuerySQL(MySqlConnection conn, string sql)
        {

            DataSet ds = new DataSet();
            try
            {
                MySqlCommand sqlComm = new MySqlCommand(sql, conn);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlComm);
                adapter.Fill(ds);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

            }
            if (ds == null)
                ds = new DataSet();
            if (ds.Tables.Count == 0)
            {
                ds = new DataSet();
                DataTable dt = new DataTable();
                dt.Columns.Add("");
                DataRow dr = dt.NewRow();
                dr[0] = 0;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);
            }
            return ds;
        }
        /// <summary>
        /// Works like the overload above but is enlisted in tran, and it adds the same single-row
        /// placeholder when no table comes back.
        /// </summary>
        public DataSet ExcuteQuerySQL(MySqlConnection conn, MySqlTransaction tran, string sql)
        {

            DataSet ds = new DataSet();
            try
            {
                MySqlCommand sqlComm = new MySqlCommand(sql, conn,tran);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlComm);
                adapter.Fill(ds);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

            }
            if (ds == null)
                ds = new DataSet();
            if (ds.Tables.Count == 0)
            {
                ds = new DataSet();
                DataTable dt = new DataTable();
                dt.Columns.Add("");
                DataRow dr = dt.NewRow();
                dr[0] = 0;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);
            }
            return ds;
        }
        /// <summary>
        /// No CommandTimeout is set, so the driver's default applies.
        /// </summary>
        public bool ExcuteSQL(MySqlConnection conn, MySqlTransaction tran, string sql, params MySqlParameter[] parameters)
        {
            try
            {
                MySqlCommand sqlComm = new MySqlCommand(sql, conn,tran);
                sqlComm.Parameters.AddRange(parameters);
                sqlComm.ExecuteNonQuery();
                return true;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

        }
        /// <summary>
        /// An empty fill is padded with the same one-row placeholder before conversion, so
        /// ConvertToEntity always gets a table. An exception anywhere leaves result as the initial
        /// empty list.
        /// </summary>
        public List<T> ExcuteQuerySQL<T>(MySqlConnection conn, MySqlTransaction tran, string sql)
        {
            var result = new List<T>();
            try
            {
                DataSet ds = new DataSet();
                MySqlCommand sqlComm = new MySqlCommand(sql, conn,tran);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlComm);
                adapter.Fill(ds);
                if (ds.Tables.Count == 0)
                {
                    ds = new DataSet();
                    DataTable dt = new DataTable();
                    dt.Columns.Add("");
                    DataRow dr = dt.NewRow();
                    dr[0] = 0;
                    dt.Rows.Add(dr);
                    ds.Tables.Add(dt);
                }
                result = ConvertToEntity<T>(ds);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

            }
            return result;
        }
    }
}
