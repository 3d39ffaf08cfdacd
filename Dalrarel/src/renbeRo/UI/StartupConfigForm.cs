/*
 * Collects the user name, share folder and download folder on first start. OK checks that all
 * three are non-blank, creates both folders through FolderAssistor, and writes the values into a
 * renbeRoConfig that is disposed at the end of the using block. Only then does it close with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.UI
{
    /// <summary>
    /// 第一次启动时的设置对话框：用户名、共享目录和下载目录
    /// </summary>
    partial class StartupConfigForm : Form
    {
        internal StartupConfigForm()
        {
            InitializeComponent();
        }

        private void shareFolderButton_Click(object sender, EventArgs e)
        {
            FolderAssistor.Select(shareFolderText);
        }

        private void downloadFolderButton_Click(object sender, EventArgs e)
        {
            FolderAssistor.Select(downloadFolderText);
        }

        /// <summary>
        /// 检查一个输入框不能为空
        /// </summary>
        private bool CheckNotEmpty(TextBox text, string message)
        {
            // Whitespace-only input counts as empty; the warning then moves focus to the offending
            // box so the user can correct it.
            if (text.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                text.Focus();
                return false;
            }
            return true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The || chain stops at the first empty box, so only one warning appears and focus
            // lands on the topmost missing field.
            if (!CheckNotEmpty(peerNameText, "请输入用户名。")
                || !CheckNotEmpty(shareFolderText, "请选择共享目录。")
                || !CheckNotEmpty(downloadFolderText, "请选择下载目录。"))
            {
                return;
            }

            string shareFolder = shareFolderText.Text.Trim();
            string downloadFolder = downloadFolderText.Text.Trim();
            try
            {
                if (!FolderAssistor.CreateFolder(shareFolder) || !FolderAssistor.CreateFolder(downloadFolder))
                {
                    // A false return from CreateFolder is turned into an exception so both kinds
                    // of failure reach the same message box and keep the dialog open.
                    throw new ApplicationException("目录不存在");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format("无法创建目录：{0}", ex.Message), "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (renbeRoConfig config = new renbeRoConfig())
            {
                // The user name is stored untrimmed, while both folders are stored trimmed.
                config.PeerName = peerNameText.Text;
                config.ShareFolder = shareFolder;
                config.DownloadFolder = downloadFolder;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
