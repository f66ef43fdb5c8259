// Stand-in for the imagery data server that DALVABEX.Control talks to (it can't be had here).
// A small HTTP server on this machine with a session cookie: captcha images and checks,
// sign-in against its own accounts file, the data set catalog, a scene search over its own
// scene records file, and scene files served with HTTP ranges. Every reply is computed from
// the request and the files of its data folder:
//   users.txt     userName<TAB>password<TAB>name
//   datasets.txt  dataid<TAB>dataname<TAB>datatype<TAB>pid
//   scenes.txt    id dataid datasetid datadate cloudcover filesize path row
//                 ct_long ct_lat lt_long lt_lat rt_long rt_lat rb_long rb_lat lb_long lb_lat (TAB-separated)
//   files/        the scene files, served under /files/{name}
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace GsServer
{
    public class GsServer
    {
        class Session
        {
            public ConcurrentDictionary<string, string> Captchas = new ConcurrentDictionary<string, string>();
            public ConcurrentDictionary<string, bool> Passed = new ConcurrentDictionary<string, bool>();
        }

        readonly HttpListener _listener = new HttpListener();
        readonly string _dataDir;
        readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
        readonly Random _random = new Random();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public GsServer(int port, string dataDir)
        {
            _dataDir = dataDir;
            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }

        public static void Main(string[] args)
        {
            var server = new GsServer(args.Length > 0 ? int.Parse(args[0]) : 8060, args.Length > 1 ? args[1] : "data");
            server.Start();
            Console.WriteLine("listening; press Enter to stop");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>The answer of a captcha, for a test that drives the client.</summary>
        public string CaptchaAnswer(string code)
        {
            foreach (var session in _sessions.Values)
                if (session.Captchas.TryGetValue(code, out string answer)) return answer;
            return null;
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = _listener.EndGetContext(ar); _listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }
            try { Handle(context); }
            catch (Exception ex)
            {
                try { Reply(context, 500, ex.Message); }
                catch (Exception) { }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var session = GetSession(context);
            var form = request.HttpMethod == "POST"
                ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
                : request.QueryString;
            string path = request.Url.AbsolutePath.Trim('/');

            if (path == "captcha")
                SendCaptcha(context, session);
            else if (path == "captcha/check")
                Reply(context, 200, Check(session, form["captchaCode"], form["code"]) ? "true" : "false");
            else if (path == "login")
                Login(context, session, form);
            else if (path == "datasets")
                Reply(context, 200, JsonConvert.SerializeObject(Lines("datasets.txt").Select(f => new
                {
                    dataid = long.Parse(f[0]), dataname = f[1], datatype = f[2], pid = long.Parse(f[3])
                })));
            else if (path == "search")
                Reply(context, 200, JsonConvert.SerializeObject(Search(form)));
            else if (path.StartsWith("files/"))
                SendFile(context, Path.GetFileName(Uri.UnescapeDataString(path.Substring(6))));
            else
                Reply(context, 404, "not found");
        }

        Session GetSession(HttpListenerContext context)
        {
            var cookie = context.Request.Cookies["SID"];
            if (cookie != null && _sessions.TryGetValue(cookie.Value, out Session session)) return session;
            string sid = Guid.NewGuid().ToString("N");
            context.Response.AppendHeader("Set-Cookie", "SID=" + sid + "; Path=/");
            return _sessions[sid] = new Session();
        }

        void SendCaptcha(HttpListenerContext context, Session session)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string answer, code;
            lock (_random)
            {
                answer = new string(Enumerable.Range(0, 4).Select(i => letters[_random.Next(letters.Length)]).ToArray());
                code = _random.Next().ToString("x8");
            }
            session.Captchas[code] = answer;
            using (var bitmap = new Bitmap(100, 30))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericMonospace, 16, FontStyle.Bold))
            using (var buffer = new MemoryStream())
            {
                g.Clear(Color.White);
                g.DrawString(answer, font, Brushes.DarkBlue, 8, 3);
                bitmap.Save(buffer, ImageFormat.Png);
                context.Response.AppendHeader("X-Captcha-Code", code);
                context.Response.ContentType = "image/png";
                Reply(context, 200, buffer.ToArray());
            }
        }

        bool Check(Session session, string code, string typed)
        {
            bool ok = code != null && typed != null && session.Captchas.TryGetValue(code, out string answer)
                && string.Equals(answer, typed.Trim(), StringComparison.OrdinalIgnoreCase);
            if (ok) session.Passed[code] = true;
            return ok;
        }

        void Login(HttpListenerContext context, Session session, System.Collections.Specialized.NameValueCollection form)
        {
            string code = form["captchaCode"];
            var account = Lines("users.txt").FirstOrDefault(f => f[0] == form["userName"] && f[1] == form["psw"]);
            if (code == null || !session.Passed.ContainsKey(code) || account == null)
            {
                Reply(context, 401, "refused");
                return;
            }
            session.Captchas.TryRemove(code, out string answer);
            session.Passed.TryRemove(code, out bool passed);
            Reply(context, 200, JsonConvert.SerializeObject(new { UserName = account[0], Name = account[2] }));
        }

        List<Dictionary<string, object>> Search(System.Collections.Specialized.NameValueCollection query)
        {
            var area = (query["polygon"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim().Split(' ').Select(v => double.Parse(v, Inv)).ToArray()).ToList();
            long dataid = long.Parse(query["dataid"] ?? "0");
            DateTime begin = DateTime.Parse(query["begin"] ?? "0001-01-01", Inv), end = DateTime.Parse(query["end"] ?? "9999-12-31", Inv);
            double cloud = double.Parse(query["cloud"] ?? "100", Inv);
            var names = new[] { "id", "dataid", "datasetid", "datadate", "cloudcover", "filesize", "path", "row", "ct_long", "ct_lat",
                "lt_long", "lt_lat", "rt_long", "rt_lat", "rb_long", "rb_lat", "lb_long", "lb_lat" };
            var result = new List<Dictionary<string, object>>();
            foreach (var f in Lines("scenes.txt"))
            {
                var footprint = new List<double[]>();
                for (int i = 10; i < 18; i += 2) footprint.Add(new[] { double.Parse(f[i], Inv), double.Parse(f[i + 1], Inv) });
                DateTime date = DateTime.Parse(f[3], Inv);
                if ((dataid > 0 && long.Parse(f[2]) != dataid) || date < begin || date > end
                    || double.Parse(f[4], Inv) > cloud || (area.Count > 2 && !Overlap(area, footprint)))
                    continue;
                var scene = new Dictionary<string, object>();
                for (int i = 0; i < names.Length; i++)
                    if (i != 2) scene[names[i]] = i == 1 || i == 3 ? f[i] : i == 0 || i > 4 && i < 8 ? (object)long.Parse(f[i]) : double.Parse(f[i], Inv);
                result.Add(scene);
            }
            return result;
        }

        /// <summary>Two polygons overlap when a corner of one lies in the other or two edges cross.</summary>
        static bool Overlap(List<double[]> a, List<double[]> b)
        {
            if (a.Any(p => Inside(p, b)) || b.Any(p => Inside(p, a))) return true;
            for (int i = 0; i < a.Count; i++)
                for (int j = 0; j < b.Count; j++)
                    if (Cross(a[i], a[(i + 1) % a.Count], b[j], b[(j + 1) % b.Count])) return true;
            return false;
        }

        static bool Inside(double[] p, List<double[]> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i][1] > p[1]) != (poly[j][1] > p[1])
                    && p[0] < (poly[j][0] - poly[i][0]) * (p[1] - poly[i][1]) / (poly[j][1] - poly[i][1]) + poly[i][0])
                    inside = !inside;
            return inside;
        }

        static bool Cross(double[] p1, double[] p2, double[] q1, double[] q2)
        {
            Func<double[], double[], double[], double> side = (a, b, c) => (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);
            return side(p1, p2, q1) * side(p1, p2, q2) < 0 && side(q1, q2, p1) * side(q1, q2, p2) < 0;
        }

        void SendFile(HttpListenerContext context, string name)
        {
            string file = Path.Combine(_dataDir, "files", name);
            if (!File.Exists(file)) { Reply(context, 404, "not found"); return; }
            byte[] data = File.ReadAllBytes(file);
            long from = 0, to = data.Length - 1;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                var parts = range.Substring(6).Split('-');
                from = long.Parse(parts[0]);
                if (parts[1].Length > 0) to = Math.Min(to, long.Parse(parts[1]));
                if (from > to) { Reply(context, 416, "bad range"); return; }
                context.Response.AppendHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, data.Length));
            }
            context.Response.AppendHeader("Accept-Ranges", "bytes");
            context.Response.ContentType = "application/octet-stream";
            Reply(context, range == null ? 200 : 206, data.Skip((int)from).Take((int)(to - from + 1)).ToArray());
        }

        IEnumerable<string[]> Lines(string name)
        {
            return File.ReadAllLines(Path.Combine(_dataDir, name)).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t'));
        }

        static void Reply(HttpListenerContext context, int status, string text)
        {
            Reply(context, status, Encoding.UTF8.GetBytes(text));
        }

        static void Reply(HttpListenerContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
