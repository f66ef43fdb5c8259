/*
 * Fetches the dataset catalogue and image search results from the imagery server through GsWeb,
 * and keeps the catalogue in the local store. UpdateGSDataSets replaces the stored catalogue
 * inside one transaction, and GetGSDataSetTree rebuilds the parent/child tree from those rows.
 * Every request uses the shared session cookies in AppConstant.CookieContainer.
 */
using DALVABEX.Model;
using DataAccessService.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVABEX.Control
{
    /// <summary>
    /// 数据集目录与影像检索
    /// </summary>
    public class GsCloudControl
    {
        SqliteService _sqliteService = new SqliteService();

        /// <summary>
        /// 从服务器获取数据集目录，替换本地库中的目录
        /// </summary>
        public bool UpdateGSDataSets()
        {
            string json = GsWeb.Get("datasets", AppConstant.CookieContainer);
            // Null means the server refused or could not be reached; the local catalogue is then
            // left as it was.
            if (json == null) return false;
            var dataSets = JsonConvert.DeserializeObject<List<GSDataSet>>(json);
            using (var conn = _sqliteService.GetConn())
            {
                // The delete and all inserts share one transaction, so if any step fails the
                // rollback restores the old catalogue.
                var tran = conn.BeginTransaction();
                bool success = _sqliteService.ExcuteSql(conn, tran, "delete from GSDataSet");
                foreach (var dataSet in dataSets)
                    success = success && _sqliteService.AddItem(conn, tran, dataSet, null);
                if (success) tran.Commit(); else tran.Rollback();
                return success;
            }
        }

        /// <summary>
        /// 本地库中的数据集目录，按pid组成树，返回顶层数据集
        /// </summary>
        public List<GSDataSet> GetGSDataSetTree()
        {
            var all = _sqliteService.GetList<GSDataSet>(null);
            foreach (var dataSet in all)
                dataSet.Children = all.Where(x => x.pid == dataSet.dataid).ToList();
            // Top-level nodes are those whose pid matches no stored dataid, so a row whose parent
            // is missing also appears at the top.
            return all.Where(x => !all.Any(p => p.dataid == x.pid)).ToList();
        }

        /// <summary>
        /// 检索影像：范围为"经度 纬度"坐标对以逗号连接，云量不超过cloudCover
        /// </summary>
        public List<GSCloud> SearchGSCloud(string polygon, long dataid, DateTime beginDate, DateTime endDate, double cloudCover)
        {
            // Dates are sent as yyyy-MM-dd and the polygon is escaped because it holds spaces and
            // commas; a null polygon is sent as empty.
            string url = string.Format("search?polygon={0}&dataid={1}&begin={2:yyyy-MM-dd}&end={3:yyyy-MM-dd}&cloud={4}",
                Uri.EscapeDataString(polygon ?? ""), dataid, beginDate, endDate, cloudCover);
            string json = GsWeb.Get(url, AppConstant.CookieContainer);
            // A failed request yields an empty list rather than null, so callers can count and
            // bind it directly.
            return json == null ? new List<GSCloud>() : JsonConvert.DeserializeObject<List<GSCloud>>(json);
        }

        /// <summary>
        /// 影像文件的下载地址
        /// </summary>
        public string GetDownloadUrl(GSCloud scene)
        {
            // The file name is dataid plus .tar.gz, the same name SearchControl gives the
            // downloaded file.
            return GsWeb.BaseUrl() + "files/" + Uri.EscapeDataString(scene.dataid + ".tar.gz");
        }
    }
}
