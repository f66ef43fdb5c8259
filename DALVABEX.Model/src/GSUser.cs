/*
 * Plain record of one user, with Id, UserName, Psw, Name and a numeric Type, and no behaviour.
 */
using System;

namespace DALVABEX.Model
{
    /// <summary>
    /// 系统用户类
    /// </summary>
    public class GSUser
    {
        public long Id { get; set; }

        public string UserName { get; set; }

        public string Psw { get; set; }

        public string Name { get; set; }

        public Int64 Type { get; set; }


    }
}
