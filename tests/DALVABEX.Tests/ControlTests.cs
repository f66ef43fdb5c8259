/*
 * Tests the sign-in, catalog and scene-search controls against a GsServer started in this process
 * and fed from text files. The StoreTest constructor runs first and copies the store. This
 * constructor then writes users, datasets and scenes into a fresh temporary folder, starts the
 * server on a free port, and writes that port into the copied store's GSCLOUD config row so the
 * controls connect to it. Because AppConstant.CookieContainer is static and shared, it is replaced
 * for each test. Dispose stops the server and deletes the folder.
 */
using DALVABEX.Control;
using DALVABEX.Model;
using DataAccessService.Service;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace DALVABEX.Tests
{
    /// <summary>Runs DALVABEX.Control against the server stand-in, started here on a free port.</summary>
    public class ControlTests : StoreTest, IDisposable
    {
        readonly GsServer.GsServer _server;
        /// <summary>
        /// A new Guid per test instance keeps each test's server files apart.
        /// </summary>
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "gsserver-" + Guid.NewGuid().ToString("N"));

        public ControlTests()
        {
            Directory.CreateDirectory(Path.Combine(_dataDir, "files"));
            // The captcha image is saved here; the sign-in test checks that the image lands in
            // this folder.
            Directory.CreateDirectory(Path.Combine(Base, "Cache"));
            File.WriteAllText(Path.Combine(_dataDir, "users.txt"), "ann\tsecret\tAnn Lee\n");
            // Rows 11 and 12 are expected as children of Landsat, and MODIS is expected to have
            // none, as the catalog test asserts.
            File.WriteAllText(Path.Combine(_dataDir, "datasets.txt"), "1\tLandsat\tsat\t0\n11\tLandsat 8\tsat\t1\n12\tLandsat 7\tsat\t1\n2\tMODIS\tsat\t0\n");
            // Each scene differs from LC8-in in one respect: cloud 80 is above the search limit of
            // 20, 2021 is after the date range, dataset 12 is not 11, and a centre of (100, 20) is
            // far from the search area. LC8-edge covers lon 117–118 and lat 41–42, so it meets the
            // search area only at its corner (117, 41), and it is still expected to match.
            File.WriteAllText(Path.Combine(_dataDir, "scenes.txt"), string.Join("\n",
                Scene(1, "LC8-in", 11, "2020-05-01", 10, 116, 40),
                Scene(2, "LC8-cloudy", 11, "2020-05-02", 80, 116, 40),
                Scene(3, "LC8-late", 11, "2021-01-01", 5, 116, 40),
                Scene(4, "LE7-in", 12, "2020-05-03", 5, 116, 40),
                Scene(5, "LC8-far", 11, "2020-05-04", 5, 100, 20),
                Scene(6, "LC8-edge", 11, "2020-05-05", 5, 117.5, 41.5)));
            int port = FreePort();
            _server = new GsServer.GsServer(port, _dataDir);
            _server.Start();
            PointServerAt(port);
            AppConstant.CookieContainer = new CookieContainer();
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped again so that the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static void PointServerAt(int port)
        {
            // This updates the per-test copy of the store, not the shipped Store/data.db.
            new SqliteService().ExcuteSql(new SqliteService().GetConn(), "update SysConfig set Port=" + port + " where Type='GSCLOUD'");
        }

        /// <summary>
        /// Builds one tab-separated scene row. 123 and 32 come back as path and row. The last eight
        /// values are the corners at ±0.5° around the centre, so a centre of (116, 40) gives
        /// top-left (115.5, 40.5) and bottom-right (116.5, 39.5).
        /// </summary>
        static string Scene(int id, string dataid, int set, string date, double cloud, double lon, double lat)
        {
            // InvariantCulture keeps a point as the decimal separator whatever the machine's
            // locale.
            Func<double, string> s = v => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return string.Join("\t", id, dataid, set, date, s(cloud), 1000, 123, 32, s(lon), s(lat),
                s(lon - 0.5), s(lat + 0.5), s(lon + 0.5), s(lat + 0.5), s(lon + 0.5), s(lat - 0.5), s(lon - 0.5), s(lat - 0.5));
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_dataDir, true);
        }

        [Fact]
        public void SignIn_CaptchaCheckAndSavedAccount()
        {
            var control = new GsUserControl();
            Assert.Empty(control.GetDBUserList());

            string img = control.GetLoginValidateImg(ref AppConstant.CookieContainer);
            Assert.Equal(Path.Combine(Base, "Cache"), Path.GetDirectoryName(img));
            string code = Path.GetFileNameWithoutExtension(img);
            using (var bitmap = new System.Drawing.Bitmap(img)) Assert.Equal(100, bitmap.Width);
            string answer = _server.CaptchaAnswer(code);
            Assert.NotNull(answer);

            // A wrong answer fails the check, and signing in before a correct check returns null.
            // The lowercased answer is still accepted.
            Assert.False(control.CheackValidate("wrong", code, ref AppConstant.CookieContainer));
            Assert.Null(control.LoginWeb("ann", "secret", code, ref AppConstant.CookieContainer));
            Assert.True(control.CheackValidate(answer.ToLower(), code, ref AppConstant.CookieContainer));
            Assert.Null(control.LoginWeb("ann", "bad", code, ref AppConstant.CookieContainer));
            Assert.Empty(control.GetDBUserList());

            var user = control.LoginWeb("ann", "secret", code, ref AppConstant.CookieContainer);
            Assert.Equal("Ann Lee", user.Name);
            var saved = control.GetDBUserList().Single();
            // Only a successful sign-in saves the account. Its type is read back as a long 0.
            Assert.Equal(new object[] { "ann", "secret", 0L }, new object[] { saved.UserName, saved.Psw, saved.Type });

            // the captcha is spent by a sign-in; a second sign-in updates the saved row
            Assert.Null(control.LoginWeb("ann", "secret", code, ref AppConstant.CookieContainer));
            // Each sign-in spends its captcha, so a fresh image and check are needed.
            code = Path.GetFileNameWithoutExtension(control.GetLoginValidateImg(ref AppConstant.CookieContainer));
            control.CheackValidate(_server.CaptchaAnswer(code), code, ref AppConstant.CookieContainer);
            Assert.NotNull(control.LoginWeb("ann", "secret", code, ref AppConstant.CookieContainer));
            Assert.Single(control.GetDBUserList());
        }

        [Fact]
        public void SignIn_UnreachableServerGivesNull()
        {
            // Nothing listens on a newly freed port, so the sign-in returns null instead of
            // throwing.
            PointServerAt(FreePort());
            Assert.Null(new GsUserControl().LoginWeb("ann", "secret", "code", ref AppConstant.CookieContainer));
        }

        [Fact]
        public void Catalog_UpdatedAndReadBackAsTree()
        {
            var control = new GsCloudControl();
            // A second update must succeed and leave two roots, not duplicates.
            Assert.True(control.UpdateGSDataSets());
            Assert.True(control.UpdateGSDataSets());
            var tree = control.GetGSDataSetTree();
            Assert.Equal(new[] { "Landsat", "MODIS" }, tree.Select(x => x.dataname));
            Assert.Equal(new[] { 11L, 12L }, tree[0].Children.Select(x => x.dataid));
            Assert.Empty(tree[1].Children);
        }

        [Fact]
        public void Search_KeepsOnlyScenesMeetingEveryCondition()
        {
            var control = new GsCloudControl();
            string area = "115 39,117 39,117 41,115 41";
            var found = control.SearchGSCloud(area, 11, new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), 20);
            Assert.Equal(new[] { "LC8-in", "LC8-edge" }, found.Select(x => x.dataid));
            var scene = found[0];
            Assert.Equal(new double?[] { 115.5, 40.5, 116.5, 39.5 }, new[] { scene.lt_long, scene.lt_lat, scene.rb_long, scene.rb_lat });
            Assert.Equal(new int?[] { 123, 32 }, new[] { scene.path, scene.row });
            Assert.Equal(10, scene.cloudcover);

            // Dataset 0 with a wider range and cloud limit 100 matches every scene except LC8-far,
            // so the count is 5.
            Assert.Equal(5, control.SearchGSCloud(area, 0, new DateTime(2020, 1, 1), new DateTime(2021, 12, 31), 100).Count);
        }
    }
}
