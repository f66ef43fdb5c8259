/*
 * Opens a MySQL connection from a connection string and returns it already open. On any failure it
 * prints the message and returns null, so callers must null-check, and they must close the
 * connection later.
 */
using System;
using MySql.Data.MySqlClient;
using DataAccessService.Model;

namespace DataAccessService.Repository.MySQL
{
    public class MySQLConnectRepository
    {
        public MySqlConnection GetConn(string connStr)
        {
            try
            {
                MySqlConnection conn = new MySqlConnection(connStr);
                conn.Open();
                return conn;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
