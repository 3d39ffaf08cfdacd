/*
 * Keeps at most one About window. SetVisible(true) creates it on first use and brings it to the
 * front, SetVisible(false) closes it, and the Closed handler clears the static field so the next
 * show builds a fresh window.
 */
using System.Windows;

namespace ZalveRo.UI
{
    /// <summary>
    /// 关于窗口：产品名称和版本，只有一个。
    /// </summary>
    public partial class AboutWindow : Window
    {
        private static AboutWindow theAboutWindow;

        private AboutWindow()
        {
            this.InitializeComponent();
            Title = My.Resources.Application.ProductName;
            productText.Text = My.Resources.Application.ProductName;
            versionText.Text = "Version " + AppInfo.VersionText;
            // Without this reset a closed window would be reused, and a closed WPF window cannot
            // be shown again.
            Closed += (s, e) => theAboutWindow = null;
        }

        internal static void SetVisible(bool visible)
        {
            if (visible)
            {
                if (theAboutWindow == null)
                    theAboutWindow = new AboutWindow();
                theAboutWindow.Show();
                theAboutWindow.Activate();
            }
            else if (theAboutWindow != null)
            {
                theAboutWindow.Close();
            }
        }
    }
}
