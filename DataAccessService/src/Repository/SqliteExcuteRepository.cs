/*
 * Runs SQLite statements and queries on a caller-supplied connection, optionally inside a
 * SQLiteTransaction, and converts filled DataSets to entities through ConvertToEntity from
 * BaseRepository. All errors are printed to the console and swallowed, but the failure value
 * differs from method to method, so check each one.
 */
using System;
using System.Collections.Generic;
using DataAccessService.Model;
using System.Data.SQLite;
using System.Data;



namespace DataAccessService.Repository
{
    public class SqliteExcuteRepository : BaseRepository
    {
        /// <summary>
        /// No timeout is set on any command in this class, so the provider's default applies;
        /// failure returns false.
        /// </summary>
        public bool ExcuteSQL(SQLiteConnection conn,string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                SQLiteCommand sqlComm = new SQLiteCommand(sql, conn);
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
        /// Returns the initial empty list on failure, while the transactional generic overload
        /// returns null, so callers that handle both must check for null and for an empty list.
        /// </summary>
        public List<T> ExcuteQuerySQL<T>(SQLiteConnection conn, string sql)
        {
            var result = new List<T>();
            try
            {
                DataSet ds = new DataSet();
                SQLiteCommand sqlComm = new SQLiteCommand(sql, conn);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlComm);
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
        /// Returns null on failure, with no placeholder table, unlike the MySQL version.
        /// </summary>
        public DataSet ExcuteQuerySQL(SQLiteConnection conn, string sql)
        {

            DataSet ds = new DataSet();
            try
            {
                SQLiteCommand sqlComm = new SQLiteCommand(sql, conn);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlComm);
                adapter.Fill(ds);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
            return ds;
        }
        /// <summary>
        /// Pass the transaction begun on this conn so the write commits or rolls back with it.
        /// </summary>
        public bool ExcuteSQL(SQLiteConnection conn,SQLiteTransaction tran, string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                SQLiteCommand sqlComm = new SQLiteCommand(sql, conn,tran);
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
        /// The command joins tran, so its reads see that transaction's uncommitted writes on the
        /// same connection; on failure it returns null.
        /// </summary>
        public List<T> ExcuteQuerySQL<T>(SQLiteConnection conn,SQLiteTransaction tran, string sql)
        {
            var result = new List<T>();
            try
            {
                DataSet ds = new DataSet();
                SQLiteCommand sqlComm = new SQLiteCommand(sql, conn,tran);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlComm);
                adapter.Fill(ds);
                result = ConvertToEntity<T>(ds);
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
            return result;
        }
    }
}
