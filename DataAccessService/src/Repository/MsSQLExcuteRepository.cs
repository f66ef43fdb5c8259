/*
 * Runs SQL Server statements and queries on a connection the caller supplies, with or without a
 * SqlTransaction. Non-queries bind optional SqlParameter values and report success as a bool.
 * Queries fill a DataSet through SqlDataAdapter, and the generic forms pass it to ConvertToEntity
 * from BaseRepository. Every failure is printed to the console and swallowed: non-queries return
 * false and all queries return null, so callers must null-check.
 */
using System;
using System.Collections.Generic;
using DataAccessService.Model;
using System.Data.SqlClient;
using System.Data;

namespace DataAccessService.Repository
{
    public class MsSQLExcuteRepository : BaseRepository
    {
        /// <summary>
        /// ExecuteNonQuery needs an open connection; a closed one throws, which lands in the catch
        /// and yields false. The 60-second timeout applies only to this overload.
        /// </summary>
        public bool ExcuteSQL( SqlConnection conn,string sql, params SqlParameter[] parameters)
        {
            try
            {
                SqlCommand sqlComm = new SqlCommand(sql, conn);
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
        /// Fill opens the connection itself if it is closed and closes it again afterwards, so this
        /// works on an open or a closed connection. The initial empty list is never returned:
        /// success returns the converted list and failure returns null.
        /// </summary>
        public List<T> ExcuteQuerySQL<T>(SqlConnection conn,string sql)
        {
            var result=new List<T>();
            try
            {
                DataSet ds = new DataSet();
                SqlCommand sqlComm = new SqlCommand(sql, conn);
                SqlDataAdapter adapter = new SqlDataAdapter(sqlComm);
                adapter.Fill(ds);
                result = ConvertToEntity<T>(ds);
                return result;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }
        public DataSet ExcuteQuerySQL(SqlConnection conn, string sql)
        {
            
            DataSet ds = new DataSet();
            try
            {
                SqlCommand sqlComm = new SqlCommand(sql, conn);
                SqlDataAdapter adapter = new SqlDataAdapter(sqlComm);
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
        /// The command is enlisted in tran. SqlClient rejects a command that lacks the transaction
        /// while the connection has one pending, so use this overload inside a transaction.
        /// </summary>
        public DataSet ExcuteQuerySQL(SqlConnection conn,SqlTransaction tran, string sql)
        {

            DataSet ds = new DataSet();
            try
            {
                SqlCommand sqlComm = new SqlCommand(sql, conn,tran);
                SqlDataAdapter adapter = new SqlDataAdapter(sqlComm);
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
        /// No CommandTimeout is set here, so SqlCommand's 30-second default applies, half the limit
        /// of the non-transactional overload.
        /// </summary>
        public bool ExcuteSQL(SqlConnection conn,SqlTransaction tran, string sql, params SqlParameter[] parameters)
        {
            try
            {
                SqlCommand sqlComm = new SqlCommand(sql, conn,tran);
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
        public List<T> ExcuteQuerySQL<T>(SqlConnection conn,SqlTransaction tran, string sql)
        {
            var result = new List<T>();
            try
            {
                DataSet ds = new DataSet();
                SqlCommand sqlComm = new SqlCommand(sql, conn,tran);
                SqlDataAdapter adapter = new SqlDataAdapter(sqlComm);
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
