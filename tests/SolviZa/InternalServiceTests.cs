/*
 * Runs SolviZa.exe from a fresh temporary folder per case to check how it reacts to the files
 * beside it. ServiceFolder copies SolviZa and its two libraries and adds FentalioServer.exe under
 * each requested name. The first test reads the static ServiceName through reflection. The second
 * starts the service under mono-service, waits on its log, kills it through the PID in the lock
 * file, and checks that the start line precedes the stop line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests.SolviZa
{
    /// <summary>
    /// SolviZa probes the folder of its own exe once per process, so each case runs a copy of
    /// SolviZa.exe from a folder of its own.
    /// </summary>
    public class InternalServiceTests
    {
        static readonly string TestBin = Path.GetDirectoryName(typeof(InternalServiceTests).Assembly.Location);

        static string ServiceFolder(params string[] components)
        {
            // A GUID in the folder name gives every call a new folder.
            string folder = Path.Combine(Path.GetTempPath(), "solviza-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "SolviZa.exe", "NLog.dll", "ZalveRo.Shared.dll" })
                File.Copy(Path.Combine(TestBin, file), Path.Combine(folder, file));
            foreach (string component in components)
                File.Copy(Path.Combine(TestBin, "FentalioServer.exe"), Path.Combine(folder, component));
            return folder;
        }

        /// <summary>
        /// The last row expects FentalioServerService when both component names are present, so
        /// FentalioServer.exe takes precedence.
        /// </summary>
        [Theory]
        [InlineData("LorvotraNullService")]
        [InlineData("ZalveRoService", "ZalveRo5.exe")]
        [InlineData("FentalioServerService", "FentalioServer.exe")]
        [InlineData("FentalioServerService", "ZalveRo5.exe", "FentalioServer.exe")]
        public void ServiceNameFollowsTheComponentsBesideTheExe(string expected, params string[] components)
        {
            Assembly solviZa = Assembly.LoadFile(Path.Combine(ServiceFolder(components), "SolviZa.exe"));
            Type internalService = solviZa.GetType("SolviZa.ServiceCore.InternalService");
            object name = internalService.GetProperty("ServiceName", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            Assert.Equal(expected, name);
        }

        [Theory]
        [InlineData(new[] { "FentalioServer.exe" }, "FentalioServer stand-in started, asService: True", "Service FentalioServer (stand-in) stopped.")]
        [InlineData(new string[0], "Service Compoent file", "Unable to stop service: no IGoService implementation found.")]
        public void ServiceStartsAndStopsItsComponentUnderMonoService(string[] components, string startLine, string stopLine)
        {
            string folder = ServiceFolder(components);
            File.WriteAllText(Path.Combine(folder, "NLog.config"), File.ReadAllText(Path.Combine(TestBin, "NLog.config")));
            string lockFile = Path.Combine(folder, "solviza.lock");
            var start = new ProcessStartInfo("mono-service", "-l:" + lockFile + " SolviZa.exe") { WorkingDirectory = folder, UseShellExecute = false };
            // The using disposes only the Process handle; mono-service keeps running until it is
            // killed through the PID it writes to the lock file.
            using (Process.Start(start)) { }

            string log = Path.Combine(folder, "SolviZa.log");
            // Polls up to 100 times at 100 ms, about ten seconds, and carries on even if the line
            // never appears, leaving the assertions to report the failure.
            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("Service started")); i++)
                Thread.Sleep(100);
            Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
            for (int i = 0; i < 100 && !File.ReadAllText(log).Contains("Serviced stopped"); i++)
                Thread.Sleep(100);

            string text = File.ReadAllText(log);
            Assert.Contains(startLine, text);
            Assert.Contains(stopLine, text);
            Assert.True(text.IndexOf(startLine) < text.IndexOf(stopLine));
        }
    }
}
