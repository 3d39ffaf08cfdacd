/*
 * Checks the configuration store. Typed values written through one Configuration must read back
 * after the file is reopened, and a file with another format version must be refused. An empty
 * section must not stop later sections from loading, and a failed save must keep its pending
 * changes. renbeRoConfig must trim, clamp, default and regenerate its values. Every test here
 * resolves paths through RenbeRoTestHome, and the "renbeRoConfig" collection keeps these classes
 * from running in parallel against that one per-user file.
 */
using System;
using System.IO;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core;
using Xunit;

namespace Tests.renbeRo
{
    /// <summary>
    /// renbeRoConfig keeps its file under ApplicationData, which Mono takes from XDG_CONFIG_HOME:
    /// the tests point it at a temporary folder once for the test process.
    /// </summary>
    internal static class RenbeRoTestHome
    {
        /// <summary>
        /// A GUID without dashes gives each test process its own folder, so runs never read each
        /// other's leftover files.
        /// </summary>
        internal static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "rb-core-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, on first touch of ConfigHome or ConfigFile, so any test that builds a
        /// renbeRoConfig must reach this class before that.
        /// </summary>
        static RenbeRoTestHome()
        {
            Directory.CreateDirectory(ConfigHome);
            // The variable is process-wide and is set only after the folder exists, so every later
            // ApplicationData lookup in the process lands inside it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        internal static string ConfigFile()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.APPLICATION_FOLDER, "config.xcf");
            // Stops the test if the redirect did not take effect, because the caller deletes and
            // rewrites this file.
            Assert.StartsWith(ConfigHome, file);
            return file;
        }
    }

    [Collection("renbeRoConfig")]
    public class CoreConfigTests
    {
        [Fact]
        public void ConfigurationKeepsTypedValuesAcrossSaveAndOpen()
        {
            string file = Path.Combine(RenbeRoTestHome.ConfigHome, "typed.xcf");
            DateTime when = new DateTime(2011, 3, 4, 5, 6, 7);
            // The test calls no Save here and relies on disposal to write the values: false is
            // passed for the new file, true when reading it back.
            using (Configuration c = new Configuration(file, false))
            {
                // XML-special characters, quotes and non-ASCII text test the escaping and the
                // encoding together.
                c.SetString("Name", "a <b> & \"c\" 中文");
                c.SetInt("Port", 6200);
                c.SetBool("On", true);
                c.SetDateTime("When", when);
                // Zero and 254 put both ends of the byte range into the stored data.
                c.SetBytes("Data", new byte[] { 0, 1, 254 });
                // The three-argument form names a section first and then a key inside it.
                c.SetString("Other", "k", "v");
            }
            using (Configuration c = new Configuration(file, true))
            {
                Assert.Equal("a <b> & \"c\" 中文", c.GetString("Name"));
                Assert.Equal(6200, c.GetInt("Port"));
                Assert.True(c.GetBool("On"));
                Assert.Equal(when, c.GetDateTime("When"));
                Assert.Equal(new byte[] { 0, 1, 254 }, c.GetBytes("Data"));
                Assert.Equal("v", c.GetString("Other", "k"));
            }
            // Only the version attribute differs from a readable root, and opening must throw
            // rather than start empty.
            File.WriteAllText(file, "<CalnovioConfigFormat version=\"9\"/>");
            Assert.Throws<ConfigurationException>(() => new Configuration(file, true));
        }

        [Fact]
        public void ConfigurationReadsPastAnEmptySectionAndKeepsChangesUntilSaved()
        {
            // A subfolder of its own lets the test delete it to make saving fail.
            string folder = Path.Combine(RenbeRoTestHome.ConfigHome, "sections");
            string file = Path.Combine(folder, "sections.xcf");
            Directory.CreateDirectory(folder);
            using (Configuration c = new Configuration(file, false))
            {
                // An empty section is written before a populated one, so the reader has to step
                // past it.
                c.AddSection("Empty");
                c.SetString("Next", "k", "v");
            }
            using (Configuration c = new Configuration(file, true))
            {
                Assert.Equal("v", c.GetString("Next", "k"));

                // A save that fails keeps the change for the next save.
                Directory.Delete(folder, true);
                // The change is made while the folder is missing, and Save reports failure with
                // false instead of throwing.
                c.AddSection("Later");
                Assert.False(c.Save());
                Directory.CreateDirectory(folder);
                // The same instance writes the still-pending change once the folder is back.
                Assert.True(c.Save());
                Assert.True(File.Exists(file));

                // A saved change is not pending any more.
                c.SetString("Later", "k", "w");
                Assert.True(c.Save());
                Assert.False(c.ConfigChanged);
            }
            using (Configuration c = new Configuration(file, true))
            {
                // A third instance proves the value reached the disk and is not only held in
                // memory.
                Assert.Equal("w", c.GetString("Later", "k"));
            }
        }

        [Fact]
        public void RenbeRoConfigRoundTripsAndFallsBackToDefaultPorts()
        {
            // The real path under the redirected folder; deleting it makes the first renbeRoConfig
            // start fresh.
            string file = RenbeRoTestHome.ConfigFile();
            File.Delete(file);
            string instance;
            using (renbeRoConfig config = new renbeRoConfig())
            {
                Assert.Equal(Constants.DEFAULT_UDP_PORT, config.UDPPort);
                // A fresh file starts at 1, and the increment below is persisted, so the next open
                // reads 2.
                Assert.Equal(1, config.StartCount);
                config.StartCount++;
                // Trimmed and cut to 20 characters, "  a peer name longer than twenty  " becomes
                // "a peer name longer t".
                config.PeerName = "  a peer name longer than twenty  ";
                config.ShareFolder = "/tmp/share";
                // 70000 is above the largest port number, and the reopened configuration gives
                // 9999 instead.
                config.TCPPort = 70000;
                config.EnableUPNP = true;
                instance = config.InstanceID;
            }
            using (Configuration raw = new Configuration(file, true))
            {
                // Writing through a raw Configuration skips renbeRoConfig's setters, so this
                // checks that loading does its own port check and falls back to DEFAULT_UDP_PORT.
                raw.SetInt("UDPPort", 80);
            }
            using (renbeRoConfig config = new renbeRoConfig())
            {
                Assert.Equal("a peer name longer t", config.PeerName);
                Assert.Equal("/tmp/share", config.ShareFolder);
                Assert.Equal(2, config.StartCount);
                Assert.Equal(9999, config.TCPPort);
                Assert.Equal(Constants.DEFAULT_UDP_PORT, config.UDPPort);
                Assert.True(config.EnableUPNP);
                Assert.Equal(instance, config.InstanceID);
            }

            // A file that cannot be read is dropped and a fresh configuration begins.
            File.WriteAllText(file, "not xml");
            using (renbeRoConfig config = new renbeRoConfig())
            {
                // Either null or empty counts as a blank name.
                Assert.Equal(string.Empty, config.PeerName ?? string.Empty);
                // A fresh configuration makes a new InstanceID, so it must differ from the one
                // kept above.
                Assert.NotEqual(instance, config.InstanceID);
            }
        }
    }
}
