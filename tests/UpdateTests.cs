/*
 * xUnit tests that drive DownloadTool against a local HTTP server. They check parsing of the
 * release description, numeric version comparison, and a full upgrade of the install folder:
 * extracted files, merged appSettings, versioned SQL, the recorded version, removal of the local
 * folder and the end of a running main process. They also cover the failure cases, which must
 * leave the old version recorded.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// 程序的状态在静态成员和输出目录的文件里,测试不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Update.Tests
{
    public class UpdateTests
    {
        static readonly string InstallDir = AppDomain.CurrentDomain.BaseDirectory; //安装目录,也是当前目录

        /// <summary>
        /// 在 127.0.0.1 的空闲端口上对每个请求返回 body
        /// </summary>
        static HttpListener Serve(byte[] body, out string url)
        {
            // Binding to port 0 lets the OS pick a free port; the probe is released so
            // HttpListener can take that port for its prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives; once the caller disposes the
                        // listener it throws, which ends the loop through the empty catch.
                        HttpListenerContext context = listener.GetContext();
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) //监听已停止
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        [Fact]
        public void DownloadReleaseConfigReadsReleaseAndThrowsWithoutServer()
        {
            string xml = "<AutoUpdater><ReleaseVersion>1.0.2</ReleaseVersion><ReleaseFile>http://localhost/SEM4008.zip</ReleaseFile>"
                + "<ReleaseContent>修复问题</ReleaseContent><AppconfigStr>Server: new</AppconfigStr><SqlStr>1</SqlStr><ReleaseTime>2026-12-13</ReleaseTime></AutoUpdater>";
            // Deleting the saved copy first means the File.Exists assertion can only pass if this
            // call wrote it.
            string saved = Path.Combine(Application.StartupPath, LocalModel.LocalFolder, LocalModel.UpdateFile);
            File.Delete(saved);
            string url;
            using (HttpListener listener = Serve(Encoding.UTF8.GetBytes(xml), out url))
            {
                // The server ignores the request path and answers any URL with the XML body.
                DownloadTool.DownloadReleaseConfig(url + LocalModel.UpdateDir + "/" + LocalModel.UpdateFile);
            }
            Assert.Equal(
                new[] { "1.0.2", "http://localhost/SEM4008.zip", "修复问题", "Server: new", "1", "2026-12-13" },
                new[] { UpdateModel._releaseversion, UpdateModel._releasefile, UpdateModel._releasecontent, UpdateModel._appconfigstr, UpdateModel._sqlstr, UpdateModel._releasetime });
            Assert.True(File.Exists(saved));

            // The listener was disposed by the using block above, so nothing answers on that port
            // and the download fails; ThrowsAny also accepts subclasses of WebException.
            Assert.ThrowsAny<WebException>(() => DownloadTool.DownloadReleaseConfig(url + LocalModel.UpdateDir + "/" + LocalModel.UpdateFile));
        }

        [Fact]
        public void CheckNeedUpdateComparesEachPlaceAsNumber()
        {
            LocalModel.LocalVersion = "1.9.5";
            Assert.True(DownloadTool.CheckNeedUpdate("2.0.0"));
            // As strings "10" sorts before "9", so a true result here shows each part is compared
            // as a number.
            Assert.True(DownloadTool.CheckNeedUpdate("1.10.0"));
            Assert.True(DownloadTool.CheckNeedUpdate("1.9.6"));
            Assert.False(DownloadTool.CheckNeedUpdate("1.9.5"));
            Assert.False(DownloadTool.CheckNeedUpdate("1.8.9"));
        }

        [Fact]
        public void DownloadFileUpdatesInstallFolder()
        {
            // Removes output of an earlier run so the file assertions below reflect only this
            // upgrade.
            File.Delete(InstallDir + "root.txt");
            File.Delete(InstallDir + "db/SEM4008.DB");
            if (Directory.Exists(InstallDir + "sub"))
            {
                Directory.Delete(InstallDir + "sub", true);
            }
            // The old config has only Server=old; after the upgrade, Server must be "new" and Port
            // "81", taken from the "Key: value" lines of _appconfigstr.
            File.WriteAllText(InstallDir + "SEM4008.exe.config", "<configuration><appSettings><add key=\"Server\" value=\"old\" /></appSettings></configuration>");

            //升级包:根目录文件、子目录文件、db/Update.DB
            string release = Path.Combine(Path.GetTempPath(), "release-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(release, "sub"));
            Directory.CreateDirectory(Path.Combine(release, "db"));
            File.WriteAllText(Path.Combine(release, "root.txt"), "root");
            File.WriteAllText(Path.Combine(release, "sub", "file.txt"), "sub");
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(release, "db", "Update.DB")))
            {
                conn.Open();
                // The package carries SQL rows 101, 102 and 200; after upgrading from 1.0.0 to
                // 1.0.2, CountT must be 1, so rows 101 and 102 must run and row 200 (drop table)
                // must not.
                new SQLiteCommand("create table UpdateSQL(VerNo, Sqlstr)", conn).ExecuteNonQuery();
                SQLiteCommand insert = new SQLiteCommand("insert into UpdateSQL values(@verno, @sqlstr)", conn);
                foreach (var row in new[] { Tuple.Create(101, "create table T(a);"), Tuple.Create(102, "insert into T default values;"), Tuple.Create(200, "drop table T;") })
                {
                    insert.Parameters.Clear();
                    insert.Parameters.AddWithValue("@verno", row.Item1);
                    insert.Parameters.AddWithValue("@sqlstr", row.Item2);
                    insert.ExecuteNonQuery();
                }
            }
            string zip = release + ".zip";
            // The zip is written beside the release folder rather than inside it, so it does not
            // include itself, and its entry paths are relative to that folder.
            new FastZip().CreateZip(zip, release, true, null);
            Directory.Delete(release, true);

            //以 SEM4008 为名运行的主程序
            string fake = Path.Combine(Path.GetTempPath(), "SEM4008");
            File.Copy("/bin/sleep", fake, true);
            Process.Start("chmod", "+x " + fake).WaitForExit();
            Process main = Process.Start(new ProcessStartInfo(fake, "60") { UseShellExecute = false });

            LocalModel.LocalVersion = "1.0.0";
            Directory.CreateDirectory(InstallDir + LocalModel.LocalFolder);
            string url;
            using (HttpListener listener = Serve(File.ReadAllBytes(zip), out url))
            using (Form form = new Form())
            {
                UpdateModel._releaseversion = "1.0.2";
                UpdateModel._releasefile = url + "SEM4008.zip";
                UpdateModel._appconfigstr = "Server: new\nPort: 81";
                UpdateModel._sqlstr = "1";
                ProgressBar bar = new ProgressBar();
                Label label = new Label();
                form.Controls.Add(bar);
                form.Controls.Add(label);
                // Showing the form gives the bar and label window handles, as in the real upgrade
                // window.
                form.Show();
                DownloadTool.DownloadFile(bar, label);

                Assert.Equal("root", File.ReadAllText(InstallDir + "root.txt"));
                Assert.Equal("sub", File.ReadAllText(InstallDir + "sub/file.txt"));
                XmlDocument config = new XmlDocument();
                config.Load(InstallDir + "SEM4008.exe.config");
                Assert.Equal("new", config.SelectSingleNode("//add[@key='Server']/@value").Value);
                Assert.Equal("81", config.SelectSingleNode("//add[@key='Port']/@value").Value);
                Assert.Equal(1L, CountT());
                Assert.Equal("1.0.2", LocalModel.LocalVersion);
                Assert.False(Directory.Exists(InstallDir + LocalModel.LocalFolder));
                Assert.True(main.WaitForExit(5000));

                //SqlStr 为 "0" 时不执行 SQL
                LocalModel.LocalVersion = "1.0.0";
                UpdateModel._sqlstr = "0";
                DownloadTool.ApplySQL();
                Assert.Equal(1L, CountT());

                //SQL 执行失败(表 T 已存在)或文件被占用时升级失败,不记录新版本号
                UpdateModel._sqlstr = "1";
                Directory.CreateDirectory(InstallDir + LocalModel.LocalFolder);
                Assert.ThrowsAny<SQLiteException>(() => DownloadTool.DownloadFile(bar, label));
                // FileShare.None blocks overwriting root.txt. Throws demands exactly IOException,
                // so the file copy must fail before the SQL step that failed in the previous call.
                using (File.Open(InstallDir + "root.txt", FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Assert.Throws<IOException>(() => DownloadTool.DownloadFile(bar, label));
                }
                // Neither failed upgrade may record 1.0.2 as the local version.
                Assert.Equal("1.0.0", LocalModel.LocalVersion);
            }
            File.Delete(zip);
        }

        static long CountT()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + InstallDir + "db/SEM4008.DB"))
            {
                conn.Open();
                // In System.Data.SQLite, count(*) comes back as a long, hence the cast.
                return (long)new SQLiteCommand("select count(*) from T", conn).ExecuteScalar();
            }
        }
    }
}
