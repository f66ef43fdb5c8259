/*
 * Opens a connection to Data/data.db under the application base directory; unlike the MySQL
 * connector, open failures surface as exceptions rather than a null return.
 */
using System;
using DataAccessService.Model;
using System.Data.SQLite;

namespace DataAccessService.Repository
{
    public class SqliteConnectRepository
    {
        public SQLiteConnection GetConn()
        {
            string connStr = string.Format("Data Source={0}", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "data.db"));
            SQLiteConnection conn = new SQLiteConnection(connStr);
            conn.Open();
            return conn;
        }
    }
}
