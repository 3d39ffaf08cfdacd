/*
 * Checks two helpers. Crypter must give different ciphertexts for the same text and key yet
 * decrypt both, and EnvironmentVersions must report the highest .NET Framework found in a registry
 * the test builds itself.
 */
using System;
using System.IO;
using Dalrarel.Tools;
using Microsoft.Win32;
using Xunit;

namespace Tests.renbeRo
{
    public class ToolsCrypterAndVersionTests
    {
        [Fact]
        public void CrypterUsesAFreshIVAndAKeyDerivedFromAllItsBytes()
        {
            string key = "a pass phrase longer than an AES key, 1";
            string one = Crypter.Encrypt("the same words", key), two = Crypter.Encrypt("the same words", key);
            // The same plaintext and key give different output, which shows a new IV on each call.
            Assert.NotEqual(one, two);
            Assert.Equal("the same words", Crypter.Decrypt(one, key));
            Assert.Equal("the same words", Crypter.Decrypt(two, key));
            // The phrase is 39 characters long and only its last one changes, at a position past
            // 32 bytes, yet decryption no longer yields the text.
            Assert.NotEqual("the same words", Crypter.Decrypt(one, key.Replace('1', '2')));
        }

        [Fact]
        public void FrameworkVersionIsTheHighestInstalled()
        {
            // Mono keeps its registry in files: the test gives it a folder of its own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "rb-registry-" + Guid.NewGuid().ToString("N")));
            // Two installs are written: v3.5 with service pack 1, and v4 Full with version
            // 4.8.04084.
            using (RegistryKey ndp = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\NET Framework Setup\NDP"))
            {
                using (RegistryKey v35 = ndp.CreateSubKey("v3.5"))
                    v35.SetValue("SP", 1);
                using (RegistryKey full = ndp.CreateSubKey(@"v4\Full"))
                    full.SetValue("Version", "4.8.04084");
            }
            Version version;
            int servicePack;
            Assert.True(EnvironmentVersions.GetFrameworkVersion(out version, out servicePack));
            // The higher install wins, and its version comes back reduced to major and minor, 4.8.
            Assert.Equal(new Version(4, 8), version);
        }
    }
}
