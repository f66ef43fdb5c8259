using System;
using DataAccessService.Model;
using System.Data.SQLite;

namespace DataAccessService.Repository
{
    public class SqliteConnectRepository
    {
        public SQLiteConnection GetConn()
        {
            string connStr = string.Format("Data Source={0}Data\\data.db", AppDomain.CurrentDomain.BaseDirectory);
            SQLiteConnection conn = new SQLiteConnection(connStr);
            conn.Open();
            return conn;
        }
    }
}
