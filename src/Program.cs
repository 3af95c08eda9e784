/*
 * Starts the updater by fetching and parsing the release XML, and quits silently if that fails. It
 * opens the update window only when the release version is newer than the local one, and otherwise
 * reports that there is no update.
 */
using System;
using System.Windows.Forms;

namespace Update
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // Settings A, B and C give the address A/B/C.
                string url = LocalModel.UpdateURL + "/" + LocalModel.UpdateDir + "/" + LocalModel.UpdateFile;
                DownloadTool.DownloadReleaseConfig(url); //读取配置文件
            }
            catch
            {
                Application.Exit();
                return;
            }
            //判断是否是新版本
            if (DownloadTool.CheckNeedUpdate(UpdateModel._releaseversion))
            {
                Application.Run(new AutoUpdate());
            }
            else
            {
                MessageBox.Show("没有更新","SEM4008推广助手");
                Application.Exit();
            }

        }
    }
}
