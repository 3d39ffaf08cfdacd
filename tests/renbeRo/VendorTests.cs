/*
 * Tests the upgrade and registration code against VendorServices.exe, which runs as a separate
 * process. The default web proxy points at that process, so the program's web requests reach it.
 * VendorStandIn starts the process on its own folder, writes upgrade archives there and restores
 * the proxy when disposed. The tests build an archive with the real executable, download one
 * through AutoUpgrade's private DownloadFile, and start ProbeMonitor at several start counts to
 * see when registration happens and that its ID is kept.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Tools;
using Xunit;

namespace Tests.renbeRo
{
    /// <summary>
    /// The VendorServices stand-in as its own process on 127.0.0.1 and a free port, reached as the default proxy.
    /// </summary>
    internal sealed class VendorStandIn : IDisposable
    {
        /// <summary>
        /// The process serves files from this folder and writes its registrations there.
        /// </summary>
        internal readonly string Folder = Path.Combine(RenbeRoTestHome.ConfigHome, "vendor-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;

        internal VendorStandIn()
        {
            Directory.CreateDirectory(Folder);
            // Port 0 lets the system choose a free port; the listener stops at once so the child
            // process can bind that number.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorServices.exe");
            // The folder is quoted so a path with spaces stays one argument; standard output is
            // redirected so the first line can be read below.
            process = Process.Start(new ProcessStartInfo(exe, "\"" + Folder + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading this line blocks until the process prints it, so no request goes out before
            // it has started.
            Assert.StartsWith("Vendor services stand-in on", process.StandardOutput.ReadLine());
            // Every WebRequest that uses the default proxy now goes to the child process.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Serves data as an upgrade archive under the given name (the MD5 it claims).</summary>
        internal void Serve(byte[] data, string md5)
        {
            // The archive is stored BZip2-compressed under renbeRo.exe followed by the MD5, the
            // same naming that makedownloadarchive produces below.
            File.WriteAllBytes(Path.Combine(Folder, "renbeRo.exe." + md5), Compression.BZip2Compress(data));
        }

        public void Dispose()
        {
            // The proxy is restored before the process is killed.
            WebRequest.DefaultWebProxy = oldProxy;
            process.Kill();
            process.Dispose();
        }
    }

    [Collection("renbeRoConfig")]
    public class VendorTests
    {
        private static string MD5Of(byte[] data)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty);
        }

        [Fact]
        public void MakeDownloadArchiveWritesOnlyTheExeAsBZip2NamedByItsMD5()
        {
            string dir = Path.Combine(RenbeRoTestHome.ConfigHome, "archive-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "renbeRo.exe");
            // The assembly holding Xare is copied in as renbeRo.exe, with SharpZipLib beside it so
            // the copy can load that library when it runs.
            File.Copy(typeof(Xare).Assembly.Location, exe);
            File.Copy(typeof(ICSharpCode.SharpZipLib.BZip2.BZip2).Assembly.Location, Path.Combine(dir, "ICSharpCode.SharpZipLib.dll"));
            using (Process p = Process.Start(new ProcessStartInfo(exe, "makedownloadarchive") { UseShellExecute = false }))
            {
                // The process gets at most 30 seconds to finish.
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
            }
            byte[] exeData = File.ReadAllBytes(exe);
            string archive = exe + "." + MD5Of(exeData);
            // Exactly three entries: the two copied files plus the one archive, so nothing else
            // was written.
            Assert.Equal(3, Directory.GetFileSystemEntries(dir).Length);
            Assert.Equal(exeData, Compression.BZip2Decompress(File.ReadAllBytes(archive)));
        }

        private static byte[] DownloadNewVersion(out string md5)
        {
            object[] args = { null };
            // DownloadFile is private and static, so it is called through reflection; its one out
            // parameter comes back in args[0].
            byte[] data = (byte[])typeof(AutoUpgrade).GetMethod("DownloadFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            md5 = (string)args[0];
            return data;
        }

        [Fact]
        public void UpgradeDownloadsANewerVersionOnlyWhenItsMD5Matches()
        {
            string md5;
            // Any assembly of a higher version than renbeRo's stands for the newer build here.
            byte[] newer = File.ReadAllBytes(typeof(ICSharpCode.SharpZipLib.BZip2.BZip2).Assembly.Location);
            using (VendorStandIn vendor = new VendorStandIn())
            {
                vendor.Serve(newer, MD5Of(newer));
                Assert.Equal(newer, DownloadNewVersion(out md5));
                Assert.Equal(MD5Of(newer), md5);

                // An archive whose content does not match the MD5 it is served under is refused.
                File.Move(Path.Combine(vendor.Folder, "renbeRo.exe." + MD5Of(newer)), Path.Combine(vendor.Folder, "renbeRo.exe." + new string('0', 32)));
                Assert.Null(DownloadNewVersion(out md5));
            }
        }

        /// <summary>renbeRoMonitor as the program has it, except that it registers without the 20 minutes' delay.</summary>
        internal class ProbeMonitor : renbeRoMonitor
        {
            /// <summary>
            /// Info, Cancelled and AskedDelay are written in the callback and read by the test only
            /// after Asked is set.
            /// </summary>
            internal MonitorInformation Info;
            internal int AskedDelay;
            internal bool Cancelled;
            /// <summary>
            /// Set once the monitor has asked for its information; StartMonitor waits on it.
            /// </summary>
            internal readonly ManualResetEvent Asked = new ManualResetEvent(false);
            /// <summary>
            /// Set after registration completes; tests wait on it with a timeout.
            /// </summary>
            internal readonly ManualResetEvent Registered = new ManualResetEvent(false);

            protected override void OnGetMonitorInformation(out MonitorInformation monitorInfo, ref bool cancelAll)
            {
                // The base fills in the program's own information and cancel flag first; the probe
                // records them before changing anything.
                base.OnGetMonitorInformation(out monitorInfo, ref cancelAll);
                Info = monitorInfo;
                Cancelled = cancelAll;
                // Keeps the delay the base asked for, so the test can check it was 20 minutes.
                AskedDelay = monitorInfo.RegisterDelaySeconds;
                // A delay of zero lets registration happen within the test's waits.
                monitorInfo.RegisterDelaySeconds = 0;
                Asked.Set();
            }

            protected override void OnRegistered(int registerID)
            {
                base.OnRegistered(registerID);
                Registered.Set();
            }
        }

        private static ProbeMonitor StartMonitor(int startCount)
        {
            // StartCount is stored before the monitor is built, so the monitor sees it when it
            // asks.
            using (renbeRoConfig config = new renbeRoConfig())
                config.StartCount = startCount;
            ProbeMonitor monitor = new ProbeMonitor();
            // Waits up to 10 seconds for the monitor to ask for its information.
            Assert.True(monitor.Asked.WaitOne(10000));
            return monitor;
        }

        [Fact]
        public void MonitorRegistersFromTheTenthStartOnceAndKeepsTheID()
        {
            // Starts from no config file, so no register ID from earlier runs exists.
            File.Delete(RenbeRoTestHome.ConfigFile());
            using (renbeRoConfig config = new renbeRoConfig())
                config.PeerName = "a&b c";
            using (VendorStandIn vendor = new VendorStandIn())
            {
                string registrations = Path.Combine(vendor.Folder, "registrations.txt");
                using (ProbeMonitor below = StartMonitor(9))
                {
                    // At nine starts the base cancels everything, and nothing reaches the vendor
                    // process within a second.
                    Assert.True(below.Cancelled);
                    Assert.False(below.Registered.WaitOne(1000));
                    Assert.False(File.Exists(registrations));
                }
                using (ProbeMonitor tenth = StartMonitor(10))
                {
                    // At the tenth start nothing is cancelled and RegisterProduct is still false;
                    // it turns true once an ID is stored, as the eleventh start shows.
                    Assert.False(tenth.Cancelled || tenth.Info.RegisterProduct);
                    Assert.Equal(20 * 60, tenth.AskedDelay);
                    Assert.True(tenth.Registered.WaitOne(10000));
                }
                string line = Assert.Single(File.ReadAllLines(registrations));
                Assert.Contains("&machine=" + ProductMonitor.GetMachineID() + "&", line);
                Assert.Contains("&peer=a%26b%20c&", line);
                using (renbeRoConfig config = new renbeRoConfig())
                {
                    // The line begins with the ID, separated by a space, and that ID is what the
                    // configuration now holds.
                    Assert.Equal(int.Parse(line.Split(' ')[0]), config.RegisterID);
                    Assert.Contains("instance=" + config.InstanceID, line);
                }
                using (ProbeMonitor again = StartMonitor(11))
                {
                    Assert.True(again.Info.RegisterProduct);
                    Assert.False(again.Registered.WaitOne(1000));
                }
                // With an ID stored, the eleventh start does not register again, so the file still
                // has a single line.
                Assert.Single(File.ReadAllLines(registrations));
            }
        }
    }
}
