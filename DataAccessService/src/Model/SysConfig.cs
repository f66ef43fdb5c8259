/*
 * Holds one database connection target: type, server, port, user id, password and database name,
 * plus a numeric id.
 */
using System;

namespace DataAccessService.Model
{
    public class SysConfig
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public string Server { get; set; }
        public long Port { get; set; }
        public string UserId { get; set; }
        public string Psw { get; set; }
        public string DataBase { get; set; }
    }
}
