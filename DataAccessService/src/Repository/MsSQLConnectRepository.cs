/*
 * Wraps a connection string in a new, unopened SqlConnection for the SQL Server service.
 */
using System.Data.SqlClient;

namespace DataAccessService.Repository
{
    public class MsSQLConnectRepository
    {
        public SqlConnection GetConn(string connStr)
        {

            return new SqlConnection(connStr);
        }
    }
}
