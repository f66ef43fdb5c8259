using System;
using System.Collections.Generic;

namespace DALVABEX.Model
{
    /// <summary>
    /// 数据源
    /// </summary>
    public class GSDataSet
    {
        /// <summary>
        /// 数据源ID
        /// </summary>
        public Int64 dataid { get; set; }
        /// <summary>
        /// 数据源名称
        /// </summary>
        public string dataname { get; set; }
        /// <summary>
        /// 数据源类型
        /// </summary>
        public string datatype { get; set; }

        public Int64 pid { get; set; }

        /// <summary>
        /// Not initialised here, so this stays null until it is set; check before iterating.
        /// </summary>
        public List<GSDataSet> Children{ get; set; }

        


        
    }
}
