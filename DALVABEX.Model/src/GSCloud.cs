/*
 * Plain record for one scene, with no behaviour: identifiers, file size, a date string, an
 * existence flag, cloud cover, five pairs of latitude and longitude values, and path and row
 * numbers.
 */
using System;

namespace DALVABEX.Model
{
    /// <summary>
    /// 无云、少云数据实体类
    /// </summary>
    public class GSCloud
    {


        public int id { get; set; }

        public string dataid { get; set; }

        public Nullable<long> filesize { get; set; }

        public string datadate { get; set; }

        /// <summary>
        /// Unlike most members here, this is a non-nullable int, so it reads 0 when never set.
        /// </summary>
        public int dataexists { get; set; }


        public Nullable<double> cloudcover { get; set; }

        public Nullable<double> ct_lat { get; set; }

        public Nullable<double> ct_long { get; set; }

        public Nullable<double> lb_lat { get; set; }

        public Nullable<double> lb_long { get; set; }

        public Nullable<double> lt_lat { get; set; }

        public Nullable<double> lt_long { get; set; }

        public Nullable<double> rb_lat { get; set; }

        public Nullable<double> rb_long { get; set; }

        public Nullable<double> rt_lat { get; set; }

        public Nullable<double> rt_long { get; set; }

        public Nullable<int> path { get; set; }

        public Nullable<int> row { get; set; }




    }
}
