/*
 * Helpers for UI code: a folder picker, either returning the chosen path or writing it into a text
 * box, and folder creation that reports success.
 */
using System.IO;
using System.Windows.Forms;

namespace Dalrarel.renbeRo.Tools
{
    static class FolderAssistor
    {
        /// <summary>
        /// Pre-selects the given folder only if it exists; returns null when the dialog is
        /// cancelled.
        /// </summary>
        internal static string Select(string folder)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (Directory.Exists(folder))
                    dlg.SelectedPath = folder;

                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.SelectedPath;
            }
            return null;
        }

        /// <summary>
        /// On cancel the text box is left untouched and false is returned.
        /// </summary>
        internal static bool Select(TextBox folderText)
        {
            string folder = Select(folderText.Text);
            if (folder != null)
            {
                folderText.Text = folder;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the folder exists afterwards, whether it already existed or was just created.
        /// </summary>
        internal static bool CreateFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                return Directory.Exists(folder);
            }

            return true;
        }
    }
}
