/*
 * Drives StartupConfigForm by filling its three text boxes and clicking OK, then checks the
 * outcome. A blank name is refused with one message box and creates no folders. Valid input sets
 * DialogResult to OK, creates both folders and stores the trimmed name and both folder paths in
 * renbeRoConfig.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.UI;
using Xunit;

namespace Tests.renbeRo
{
    // Needs a display: run under xvfb-run.
    [Collection("renbeRoConfig")]
    public class UIStartupConfigTests
    {
        /// <summary>Fills the setup dialog, presses OK and returns how many message boxes it showed.</summary>
        private static int PressOk(StartupConfigForm form, string name, string share, string download)
        {
            // Controls are looked up by name, so the form must hold them directly under these
            // names.
            form.Controls["peerNameText"].Text = name;
            form.Controls["shareFolderText"].Text = share;
            form.Controls["downloadFolderText"].Text = download;
            // Counted inside the timer's handler, which runs on this thread while a modal box
            // blocks the click.
            int boxes = 0;
            using (Timer closer = new Timer { Interval = 100 })
            {
                // A refusal is a modal message box: close it from a timer on this thread.
                closer.Tick += (s, e) =>
                {
                    // Any open form other than the dialog is taken to be the message box.
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f != form)
                        {
                            boxes++;
                            f.Close();
                            // Only one box is closed per tick.
                            break;
                        }
                    }
                };
                // Started before the click, because PerformClick does not return while a modal box
                // is open.
                closer.Start();
                // The form is shown so the refusal test can check that it stays visible.
                form.Show();
                ((Button)form.Controls["okButton"]).PerformClick();
            }
            return boxes;
        }

        [Fact]
        public void OkRefusesAnEmptyFieldWithAMessage()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "ui-" + Guid.NewGuid().ToString("N"));
            using (StartupConfigForm form = new StartupConfigForm())
            {
                // A name of one space counts as empty and gets exactly one message box.
                Assert.Equal(1, PressOk(form, " ", Path.Combine(root, "share"), Path.Combine(root, "download")));
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                Assert.True(form.Visible);
            }
            // A refused OK creates neither folder.
            Assert.False(Directory.Exists(root));
        }

        [Fact]
        public void OkStoresTheSettingsAndMakesTheFolders()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "ui-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share"), download = Path.Combine(root, "download");
            using (StartupConfigForm form = new StartupConfigForm())
            {
                // The spaces around the name are trimmed in what is stored, as the check below
                // shows.
                Assert.Equal(0, PressOk(form, " peer1 ", share, download));
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.True(Directory.Exists(share) && Directory.Exists(download));
            using (renbeRoConfig config = new renbeRoConfig())
            {
                Assert.Equal("peer1", config.PeerName);
                Assert.Equal(share, config.ShareFolder);
                Assert.Equal(download, config.DownloadFolder);
            }
        }
    }
}
