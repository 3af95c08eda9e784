/*
 * Shows the release version, time and notes from UpdateModel. Once the form is shown, it runs
 * DownloadTool.DownloadFile on a background thread with the form's progress bar and label, then
 * starts the main program from the base directory. An error skips that restart and is shown in a
 * message box; the form closes either way.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Update
{
    /// <summary>
    /// AutoUpdate类: 升级窗口
    /// </summary>
    public partial class AutoUpdate : Form
    {
        public AutoUpdate()
        {
            InitializeComponent();
            lblVersion.Text += UpdateModel._releaseversion;
            lblTime.Text += UpdateModel._releasetime;
            txtContent.Text = UpdateModel._releasecontent;
        }

        private void AutoUpdate_Shown(object sender, EventArgs e)
        {
            Thread thread = new Thread(Upgrade); //后台下载升级
            thread.IsBackground = true;
            thread.Start();
        }

        private void Upgrade()
        {
            try
            {
                DownloadTool.DownloadFile(progressBar1, label1);
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + LocalModel.LocalExeName); //重启主程序
            }
            catch (Exception ex)
            {
                // Invoke shows the message on the UI thread and blocks until it is dismissed, so
                // the Close queued below waits for the user.
                Invoke((MethodInvoker)delegate
                {
                    MessageBox.Show(ex.Message, "SEM4008推广助手");
                });
            }
            BeginInvoke((MethodInvoker)Close);
        }
    }
}
