/*
 * Wraps the HTTP calls to the imagery server and parameterized queries of the local SQLite store.
 * Create resolves relative paths against BaseUrl and attaches the session cookies. BaseUrl reads
 * SysConfig from the store on every call. Get and Post go through Read, which turns any
 * WebException into null, so callers test for null instead of catching. Query opens its own
 * connection for each call and maps the rows to entities.
 */
using DataAccessService.Model;
using DataAccessService.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DALVABEX.Control
{
    /// <summary>
    /// 影像数据服务器的请求与本地库的参数化查询
    /// </summary>
    internal static class GsWeb
    {
        /// <summary>
        /// 服务器地址，取自本地库SysConfig中Type为GSCLOUD的记录
        /// </summary>
        public static string BaseUrl()
        {
            // First throws if no GSCLOUD row exists, so the store must hold that setting before
            // any request is made.
            var sys = Query<SysConfig>("select * from SysConfig where Type=@type", "@type", "GSCLOUD").First();
            return string.Format("http://{0}:{1}/", sys.Server, sys.Port);
        }

        public static HttpWebRequest Create(string url, CookieContainer cookie)
        {
            // Anything starting with "http", such as a download URL already built from BaseUrl, is
            // used as is; other paths are appended to BaseUrl.
            var request = (HttpWebRequest)WebRequest.Create(url.StartsWith("http") ? url : BaseUrl() + url);
            request.CookieContainer = cookie;
            return request;
        }

        public static string Get(string url, CookieContainer cookie)
        {
            return Read(Create(url, cookie));
        }

        public static string Post(string url, CookieContainer cookie, params string[] form)
        {
            var request = Create(url, cookie);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            var body = new StringBuilder();
            // The form is given as name, value pairs and only values are escaped. Example: ("a",
            // "1", "b", "x y") gives "a=1&b=x%20y". An odd count throws on the missing value.
            for (int i = 0; i < form.Length; i += 2)
                body.AppendFormat("{0}{1}={2}", i == 0 ? "" : "&", form[i], Uri.EscapeDataString(form[i + 1] ?? ""));
            return Read(request, Encoding.UTF8.GetBytes(body.ToString()));
        }

        /// <summary>
        /// 发送请求正文（若有）并读取应答正文；服务器拒绝或无法连接时返回null
        /// </summary>
        private static string Read(HttpWebRequest request, byte[] body = null)
        {
            try
            {
                // The body has to be written before GetResponse sends the request.
                if (body != null)
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // The error response is disposed to free its connection; only WebException is
                // caught, so other exceptions still reach the caller.
                if (ex.Response != null) ex.Response.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 参数化查询本地库，参数按名称、值成对给出
        /// </summary>
        public static List<T> Query<T>(string sql, params object[] parameters)
        {
            var service = new SqliteService();
            using (var conn = service.GetConn())
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                // Parameters alternate name and value, as in Post.
                for (int i = 0; i < parameters.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                var ds = new DataSet();
                new SQLiteDataAdapter(cmd).Fill(ds);
                return service.ConvertToEntity<T>(ds);
            }
        }
    }
}
