/*
 * Keeps the program up to date by downloading a newer build in the background and starting it at a
 * later launch. CheckAndDownloadNewVersion runs Upgrade on a background thread. Upgrade asks the
 * server for a hash, downloads and decompresses the build, checks its MD5 against that hash,
 * copies three support DLLs, and saves the executable under its hash in a shared folder.
 * StartNewVersion later scans that folder and starts the highest assembly version above the
 * running one. MakeDownloadArchive produces the compressed, MD5-named file that the download
 * expects.
 */
using System;
using System.Collections.Generic;
using Dalrarel.Tools;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Net;
using System.Windows.Forms;

namespace Dalrarel.renbeRo.Tools
{
    class AutoUpgrade
    {
        /// <summary>
        /// Path under the common application data folder, so all users share it; both the writer
        /// and the launcher resolve it here.
        /// </summary>
        private static string GetNewVersionAppFolder()
        {
            return GT.SpecialFolderFile(Environment.SpecialFolder.CommonApplicationData, @"DrareFen\LatestVersion", string.Empty);
        }

        /// <summary>
        /// Returns true only when a strictly newer executable was found and handed to
        /// GT.StartProcess.
        /// </summary>
        internal static bool StartNewVersion()
        {
            string newVerFolder = GetNewVersionAppFolder();
            if (!Directory.Exists(newVerFolder))
                return false;

            string newVerExeFile = string.Empty;
            // Seeding with the running version means only newer builds win. For example, running
            // 1.2, with 1.1 and 1.3 in the folder, picks 1.3; on equal versions the first file
            // found is kept.
            Version newVersion = GT.AssemblyVersion;
            Assembly asm;
            Version exeVersion;
            foreach (string file in Directory.GetFiles(newVerFolder, "*.exe"))
            {
                try
                {
                    // Files that are not loadable assemblies throw and are skipped by the empty
                    // catch.
                    asm = Assembly.LoadFile(file);
                    exeVersion = asm.GetName().Version;
                    if (exeVersion > newVersion)
                    {
                        newVersion = exeVersion;
                        newVerExeFile = file;
                    }
                }
                catch (Exception) { }
            }

            if (!string.IsNullOrEmpty(newVerExeFile))
            {
                GT.StartProcess(newVerExeFile + " -" + GT.AssemblyVersion.ToString());
                return true;
            }

            return false;
        }

        internal static void CheckAndDownloadNewVersion()
        {
            // A background thread does not keep the process alive at exit; every failure in the
            // upgrade is swallowed here.
            Thread t = new Thread(new ThreadStart(() =>
            {
                try
                {
                    Upgrade();
                }
                catch (Exception) { }
            }));
            t.IsBackground = true;
            t.Start();
        }

        private static void Upgrade()
        {
            string newFileVersion = string.Empty;

            // DownloadFile returns null unless the decompressed data matched the server's
            // checksum, so nothing unverified is written.
            byte[] fileData = DownloadFile(out newFileVersion);
            if (fileData != null && CopyDlls()) 
            {
                // The file is named by its hash, not its version; StartNewVersion reads the
                // version from assembly metadata instead.
                string newVerExe = Path.Combine(GetNewVersionAppFolder(), newFileVersion + ".exe");

                File.WriteAllBytes(newVerExe, fileData);
            }
        }

        private static byte[] DownloadFile(out string newFileVersion)
        {
            newFileVersion = string.Empty;
            Uri baseUri = new Uri("http://www.update-server.example/renbeRo/upgrade/");
            using WebClient wc = new WebClient();
            string response = wc.DownloadString(new Uri(baseUri, "check/" + GT.AssemblyVersion.ToString()));
            if (string.IsNullOrEmpty(response))
                return null;

            // The reply is split on square brackets and the last 32-character piece becomes the
            // hash. If no piece has that length, the whole reply is used as-is.
            string[] markedVersions = response.Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string version in markedVersions)
            {
                if (version.Length == 32)
                    response = version;
            }

            byte[] fileData = wc.DownloadData(new Uri(baseUri, "download/" + response));
            if (fileData == null)
                return null;

            // Decompressing before hashing matches MakeDownloadArchive, which hashes the
            // uncompressed executable.
            fileData = Compression.BZip2Decompress(fileData);

            // Case-insensitive, so upper- or lower-case hex from the server both match.
            if (GT.MD5StringOfBytes(fileData).ToUpper() == response.ToUpper())
            {
                newFileVersion = response;
                return fileData;
            }

            return null;
        }

        /// <summary>
        /// Existing copies are never overwritten. A missing source file throws up to the thread's
        /// catch; otherwise this always returns true.
        /// </summary>
        private static bool CopyDlls()
        {
            List<string> files = new List<string>
            {
                "ICSharpCode.SharpZipLib.dll",
                "Interop.NATUPNPLib.dll",
                "Mono.System.Web.dll"
            };

            foreach (string file in files)
            {
                string from = Path.Combine(GT.ApplicationFolder, file);
                string to = Path.Combine(GetNewVersionAppFolder(), file);
                if (!File.Exists(to))
                    File.Copy(from, to, false);
            }
            return true;
        }

        /// <summary>
        /// Acts only on the single argument "makedownloadarchive" and writes "&lt;exe
        /// path&gt;.&lt;md5&gt;" holding the BZip2-compressed executable.
        /// </summary>
        internal static bool MakeDownloadArchive(string[] args)
        {
            if (args != null && args.Length == 1 && args[0] == "makedownloadarchive")
            {
                byte[] fileData = File.ReadAllBytes(Application.ExecutablePath);
                string md5 = GT.MD5StringOfBytes(fileData);
                File.WriteAllBytes(Application.ExecutablePath + "." + md5, Compression.BZip2Compress(fileData));
                return true;
            }
            return false;
        }
    }
}
