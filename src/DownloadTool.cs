/*
 * Runs an application update end to end through static helpers that share state via the static
 * members of UpdateModel and LocalModel. DownloadReleaseConfig fetches the release XML and fills
 * UpdateModel's fields, and CheckNeedUpdate compares that release version with the local one.
 * DownloadFile then streams the release archive to disk while reporting progress. It ends the
 * running main program, extracts the archive, copies its contents over the application directory,
 * merges appSettings entries, runs version-range SQL, records the new local version and deletes
 * the working folder. These steps depend on their order, because later steps read the files or
 * version values that earlier ones leave behind.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;

using System.Diagnostics;
using System.Xml;

using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Update
{
    /// <summary>
    /// DownloadTool类: 下载工具类
    /// </summary>
    public class DownloadTool
    {
        //================================
        // * 函数名：DownloadReleaseConfig             
        // * 函数描述：获得最新的版本号
        // * 输入参数：url-配置文件地址
        // * 返回值：无
        //================================
        public static void DownloadReleaseConfig(string url)
        {
            // The working folder is the LocalFolder setting under the startup path, and it is
            // created if absent so the download below has a target.
            string savepath = Application.StartupPath + "\\" + LocalModel.LocalFolder;
            if (!Directory.Exists(savepath))
            {
                Directory.CreateDirectory(savepath);
            }
            using (WebClient client = new WebClient())
            {
                // The release XML is saved under the UpdateFile name inside the working folder,
                // replacing any earlier copy.
                client.DownloadFile(url, savepath + "/" + LocalModel.UpdateFile);
            }
            // The new object is discarded; the constructor matters only because it fills
            // UpdateModel's static fields, which the rest of the update reads.
            new UpdateModel(savepath + "/" + LocalModel.UpdateFile);
        }

        //================================
        // * 函数名：DownloadFile             
        // * 函数描述：下载文件
        // * 输入参数：progressBar-进度条、progressLabel-进度文本
        // * 返回值：无
        //================================
        public static void DownloadFile(ProgressBar progressBar, Label progressLabel)
        {
            float percent = 0;
            try
            {
                // The archive address comes from UpdateModel._releasefile, so
                // DownloadReleaseConfig must have run before this method.
                HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(UpdateModel._releasefile);
                HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
                long totalBytes = myrp.ContentLength;
                if (progressBar != null)
                {
                    // BeginInvoke queues the change on the control's UI thread instead of touching
                    // the control from the calling thread.
                    progressBar.BeginInvoke((MethodInvoker)delegate
                    {
                        progressBar.Maximum = (int)totalBytes;
                    });
                }
                Stream st = myrp.GetResponseStream();
                // The archive is written under a fixed file name in the working folder, and UnZip
                // is later given this same path.
                string tempFile = AppDomain.CurrentDomain.BaseDirectory + LocalModel.LocalFolder + "\\SEM4008.zip";
                Stream so = new System.IO.FileStream(tempFile, System.IO.FileMode.Create);
                long totaldownloadedbytes = 0;
                byte[] by = new byte[1024];
                int osize = st.Read(by, 0, by.Length);
                while (osize > 0)
                {
                    totaldownloadedbytes = osize + totaldownloadedbytes;
                    // DoEvents lets queued UI messages run between chunks, so the window keeps
                    // repainting when this runs on the UI thread.
                    Application.DoEvents();
                    so.Write(by, 0, osize);
                    if (progressBar != null)
                    {
                        // The delegate captures the variable, not its current value, so by the
                        // time it runs it may show a later byte count.
                        progressBar.BeginInvoke((MethodInvoker)delegate
                        {
                            progressBar.Value = (int)totaldownloadedbytes;
                        });
                    }
                    osize = st.Read(by, 0, by.Length);
                    // Percent is rounded to a whole number; for example, 512000 of 1024000 bytes
                    // gives 50.
                    percent = (float)Math.Round((float)totaldownloadedbytes / totalBytes * 100, 0);
                    // Unlike progressBar, progressLabel is used here and in later steps without a
                    // null check, so callers must pass one.
                    progressLabel.BeginInvoke((MethodInvoker)delegate
                    {
                        progressLabel.Text = "当前下载进度：" + percent + "%";
                    });
                    Application.DoEvents();

                }
                so.Close();
                so.Dispose();
                st.Close();
                st.Dispose();
                myrp.Close();

                // Running copies of the main program are ended before any file is replaced, since
                // Windows does not allow overwriting an executable or library that a running
                // process holds open.
                KillMainProcess(); //开始升级

                UnZip(tempFile, progressLabel); //解压
                CopyFiles(progressLabel); //复制文件
                ApplyAppconfig(); //应用AppconfigStr
                // ApplySQL runs before LocalVersion is changed, because GetUpSql selects scripts
                // between the old local version and the release version; writing the new version
                // first would make that range empty.
                ApplySQL(); //应用SQL
                //更新版本号
                LocalModel.LocalVersion = UpdateModel._releaseversion;
                // Deleting the working folder recursively removes the downloaded archive and the
                // extracted files.
                Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + LocalModel.LocalFolder, true); //删除升级目录
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Extracts every archive entry into a fixed subfolder of the working folder and keeps each
        /// entry's relative path. A missing archive returns silently, and CopyFiles then finds no
        /// folder and also does nothing.
        /// </summary>
        public static void UnZip(string ZipFilePath, Label progressLabel)
        {

            if (!File.Exists(ZipFilePath)) { return; }            //检查压缩文件是否存在
            progressLabel.BeginInvoke((MethodInvoker)delegate
            {
                progressLabel.Text = "正在解压";
            });

            ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFilePath));
            try
            {
                string decompressDir = AppDomain.CurrentDomain.BaseDirectory + "\\" + LocalModel.LocalFolder + "\\SEM4008";   //解压路径


                if (!Directory.Exists(decompressDir)) //检查目标目录是否存在
                {
                    Directory.CreateDirectory(decompressDir);
                }


                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    theEntry.IsUnicodeText = true;
                    string directoryName = Path.GetDirectoryName(theEntry.Name);

                    // For an entry inside a subfolder, that folder is created first; a top-level
                    // entry has an empty directory name and nothing is created.
                    if (directoryName.Length > 0 && !Directory.Exists(decompressDir + "\\" + directoryName))
                    {
                        string directoryNamewithPath = decompressDir + "\\" + directoryName;
                        Directory.CreateDirectory(directoryNamewithPath);//在指定的路径创建文件夹
                    }
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Entries whose names end in a separator are directory records with an empty
                    // file name, so only real files are written.
                    if (fileName != String.Empty)
                    {
                        FileStream streamWriter = File.Create(decompressDir + "\\" + theEntry.Name);
                        try
                        {
                            int size = 2048;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                // ZipInputStream.Read returns data only for the current entry and
                                // returns 0 at its end, which ends this loop before the next
                                // GetNextEntry.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (streamWriter != null)
                            {
                                streamWriter.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Dispose();
                }
            }
        }

        /// <summary>
        /// Recursively copies the contents of srcdir into dstdir, creating subfolders and
        /// overwriting files. The substring from the last separator keeps that separator, so an
        /// entry ending in \lib maps to dstdir\lib for the recursive call, and a file ending in
        /// \x.dll is copied to dstdir\x.dll.
        /// </summary>
        private static void CopyDir(string srcdir, string dstdir)
        {
            string[] filesOrdirArry = Directory.GetFileSystemEntries(srcdir);

            foreach (string file in filesOrdirArry)
            {
                try
                {
                    if (Directory.Exists(file))//只有目录才运行 
                    {
                        string path = dstdir + "\\" + file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        CopyDir(file, dstdir + file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar)));

                    }
                    else
                    {
                        //否则直接copy文件,true覆盖
                        System.IO.File.Copy(file, dstdir + file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar)), true);

                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies the extracted release over the application base directory, and returns without
        /// changing anything when extraction produced no folder.
        /// </summary>
        public static void CopyFiles(Label progressLabel)
        {
            string srcdir = AppDomain.CurrentDomain.BaseDirectory + "\\" + LocalModel.LocalFolder + "\\SEM4008";

            string dstdir = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(srcdir)) { return; }   //检查目录是否存在
            progressLabel.BeginInvoke((MethodInvoker)delegate
            {
                progressLabel.Text = "正在升级";
            });
            CopyDir(srcdir, dstdir);
        }

        /// <summary>
        /// Merges UpdateModel._appconfigstr into appSettings of the main program's config file in
        /// the base directory. Each non-empty line has the form key:value and is split at the first
        /// colon only, so api:a:b gives key api and value a:b, both trimmed. An existing add
        /// element with that key gets a new value; otherwise a new add element is appended. A line
        /// without a colon has no value part, and indexing it throws before anything is saved.
        /// </summary>
        public static void ApplyAppconfig() {
            string app = UpdateModel._appconfigstr;
            if (String.IsNullOrEmpty(app))
            {
                return ;
            }
            string[] AppconfigStrings = app.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            XmlDocument xmlconfig = new XmlDocument();
            xmlconfig.Load(AppDomain.CurrentDomain.BaseDirectory + "\\SEM4008.exe.config");
            XmlNode rootnode = xmlconfig.SelectSingleNode("//appSettings");
            foreach (var item in AppconfigStrings)
            {
                string[] configStrings = item.Split(new char[] { ':' }, 2);
                // Because the XPath starts with //, the key is looked up anywhere in the document,
                // not only under appSettings.
                XmlElement existablenodes = (XmlElement)rootnode.SelectSingleNode("//add[@key='" + configStrings[0].Trim() + "']");
                if (existablenodes != null)
                {
                    existablenodes.SetAttribute("value", configStrings[1].Trim());
                }
                else
                {
                    XmlElement addnode = xmlconfig.CreateElement("add");
                    addnode.SetAttribute("key", configStrings[0].Trim());
                    addnode.SetAttribute("value", configStrings[1].Trim());
                    rootnode.AppendChild(addnode);
                }
            }
            // The file is written once, after every line has been applied.
            xmlconfig.Save(AppDomain.CurrentDomain.BaseDirectory + "\\SEM4008.exe.config");
        }

        /// <summary>
        /// _sqlstr acts only as a switch: empty or "0" skips this step, and any other value runs
        /// the scripts that GetUpSql reads from the local update database, not the text of _sqlstr.
        /// </summary>
        public static void ApplySQL()
        {
            string sql = UpdateModel._sqlstr;
            if (String.IsNullOrEmpty(sql)||sql.Equals("0"))
            {
                return;
            }
            StringBuilder strsql = GetUpSql();
            //被执行
            try
            {
                ExecuteSqlTran(strsql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取数据库更新语句
        /// </summary>
        /// <returns></returns>
        private static StringBuilder GetUpSql() {
            // Versions become integers once the dots are removed; for example, local 1.2.3 becomes
            // 123 and release 1.2.5 becomes 125, so rows with VerNo 124 and 125 are selected.
            // Scripts are appended with nothing between them, so each one must end its own
            // statements.
            StringBuilder builder = new StringBuilder();
            int verno = Convert.ToInt32(LocalModel.LocalVersion.Trim().Replace(".", ""));
            int newVerno=Convert.ToInt32(UpdateModel._releaseversion.Trim().Replace(".", ""));
            string str_sqlcon = "Data Source=" + Environment.CurrentDirectory + "\\db\\Update.DB";
            SQLiteConnection conn = new SQLiteConnection(str_sqlcon);
            SQLiteCommand command = new SQLiteCommand("select Sqlstr from UpdateSQL where VerNo>@verno and VerNo<=@newVerno", conn);
            command.Parameters.AddWithValue("@verno", verno);
            command.Parameters.AddWithValue("@newVerno", newVerno);
            try
            {
                conn.Open();
                // CloseConnection closes the connection when the reader closes, and the finally
                // block also closes it when reading fails.
                SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                while (reader.Read())
                {
                    builder.Append(reader["Sqlstr"].ToString());
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }
            return builder;
        }

        /// <summary>
        /// 执行数据库更新
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        public static bool ExecuteSqlTran(string SQLString)
        {
            // Runs the whole concatenated text as a single command inside one transaction on the
            // application database under db. Any error rolls back every statement and is rethrown,
            // so the method returns only true.
            bool result = false;
            string str_sqlcon = "Data Source=" + Environment.CurrentDirectory + "\\db\\SEM4008.DB";
            using (SQLiteConnection conn = new SQLiteConnection(str_sqlcon))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    SQLiteCommand cmd = new SQLiteCommand();
                    try
                    {
                        cmd.Transaction = tran;
                        cmd.CommandText = SQLString;
                        cmd.ExecuteNonQuery();
                        tran.Commit();
                        result = true;
                    }
                    catch (Exception e)
                    {
                        tran.Rollback();
                        throw e;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 结束主程序进程
        /// </summary>
        /// <returns></returns>
        private static void KillMainProcess()
        {
            // Every process whose name matches exactly, with case counted, is killed and waited
            // on, so its files are released before extraction and copying.
            Process[] argpro = Process.GetProcesses();
            if (argpro==null ||argpro.Length<=0)
            {
                return;
            }
            foreach (Process item in argpro)
            {
                if (item.ProcessName== "SEM4008")
                {
                    item.Kill();
                    item.WaitForExit();
                    item.Close();
                }
            }
          
        }

        /// <summary>
        /// 检查那个是否是新版本
        /// </summary>
        /// <param name="ReleaseVersion"></param>
        /// <returns></returns>
        public static bool CheckNeedUpdate(string ReleaseVersion)
        {
            // Compares the numeric parts from left to right, and the first part that differs
            // decides the result. Release 1.2.10 against local 1.2.9 is true at the third part,
            // and 1.3 against 1.2.5 is true at the second. Only the release parts are walked, and
            // a missing local part counts as 0, so release 1.2 against local 1.2.1 gives false. A
            // non-numeric part makes int.Parse throw.
            bool isNew = false;
            string[] releaseParts = ReleaseVersion.Split('.');
            string[] localParts = LocalModel.LocalVersion.Split('.');
            for (int i = 0; i < releaseParts.Length; i++)  //从前往后按主次比较  依次为 服务器-客户端
            {
                int releaseNo = int.Parse(releaseParts[i]);
                int localNo = i < localParts.Length ? int.Parse(localParts[i]) : 0;
                //判断为新版本
                if (releaseNo > localNo) { isNew = true; break; }
                if (releaseNo < localNo) { break; }
            }
            return isNew;
        }


    }
}
