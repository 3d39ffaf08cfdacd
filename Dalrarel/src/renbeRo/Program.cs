/*
 * The entry point. It first runs the upgrade steps, any of which may end the process, then lets
 * only one instance run through a named mutex. When the peer name or either folder is missing, it
 * asks for settings first. It then runs the main window around a Xare instance and shows any
 * uncaught exception in an error dialog.
 */
using System;
using System.Windows.Forms;
using Dalrarel.renbeRo.UI;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Tools;
using System.Threading;

namespace Dalrarel.renbeRo
{
    class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // When either upgrade step returns true, this run was only for upgrading and exits.
            if (AutoUpgrade.MakeDownloadArchive(args))
            {
                return;
            }
            if (AutoUpgrade.StartNewVersion())
            {
                return;
            }
            AutoUpgrade.CheckAndDownloadNewVersion();
            Mutex mutex = new Mutex(true, "Dalrarel.renbeRo - for AAKGO: A Kind of GO program");
            // A second instance fails this zero-timeout wait at once and returns before the try
            // block, so it never releases a mutex it does not own.
            if (!mutex.WaitOne(0))
            {
                MessageBox.Show("已经有另一个程序实例在运行");
                return;
            }
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                using (renbeRoConfig config = new renbeRoConfig())
                {
                    if (string.IsNullOrEmpty(config.PeerName)
                        || string.IsNullOrEmpty(config.ShareFolder)
                        || string.IsNullOrEmpty(config.DownloadFolder))
                    {
                        using (StartupConfigForm form = new StartupConfigForm())
                        {
                            // Cancelling first-time setup exits, and the finally block still
                            // releases the mutex.
                            if (form.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }
                        }
                        MessageBox.Show("为了进行数据共享和交换， 本程序将开启网络通信端口。\n如果您的计算机开启了防火墙，请作相应设置以允许本程序的通信。", "开启防火墙提示");
                    }
                }
                using (Xare xare = new Xare())
                {
                    // Xare is disposed only after Application.Run returns, when the main form
                    // closes.
                    Application.Run(new MainForm(xare));
                }
            }
            catch (Exception ex)
            {
                // The dialog shows the exception message and stack trace, and the program then
                // ends.
                string info = string.Format("非常抱歉，系统遇到未知异常即将退出。\n异常信息: {0}\n调用过程:{1}", ex.Message, ex.StackTrace);
                MessageBox.Show(info, "严重错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
