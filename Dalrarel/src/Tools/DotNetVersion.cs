/*
 * Reports which .NET Framework versions are installed by reading the NDP setup keys under
 * HKEY_LOCAL_MACHINE in the Windows registry, and reads one further version value from another
 * registry key. InternalGetAllVersions turns each recognised subkey into DotNetVersion entries,
 * GetMaxVersion picks the highest of them, and the GetFrameworkVersion overloads pass that result
 * on. Every registry read is wrapped so that missing keys or unexpected values give empty lists,
 * zeros or null instead of exceptions. The compact framework query always reports nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Dalrarel.Tools
{
    /// <summary>
    /// .net框架版本
    /// </summary>
    internal class DotNetVersion
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Service Pack
        /// </summary>
        public int ServicePack { get; set; }

        /// <summary>
        /// 是否完整版
        /// </summary>
        public bool IsFullVersion { get; set; }


    }
    /// <summary>
    /// 环境版本管理类
    /// </summary>
    internal sealed class EnvironmentVersions
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE that GetSilverlightVersion reads.
        /// </summary>
        private const string SLROOTKEY = "Software\\Microsoft\\Silverlight";
        /// <summary>
        /// 获取已安装的最高Framework版本
        /// </summary>
        /// <param name="version">最高版本对应的版本号</param>
        /// <param name="servicePack">最高版本对应的sp号</param>
        /// <returns>获取成功，则返回 True</returns>
        internal static bool GetFrameworkVersion(out Version version, out int servicePack)
        {
            // servicePack is set first, so it is 0 whenever no version is found.
            servicePack = 0;
            DotNetVersion v = EnvironmentVersions.GetMaxVersion();
            if (v != null)
            {
                version = v.Version;
                servicePack = v.ServicePack;
            }
            else
            {
                version = null;
            }
            // True exactly when a highest version was found.
            return version != null;
        }

        /// <summary>
        /// 获取已安装的最高Framework版本
        /// </summary>
        /// <returns>3.0、3.5等</returns>
        internal static Version GetFrameworkVersion()
        {
            // The new Version is replaced by the out call, so this returns null, not 0.0, when
            // nothing is installed.
            Version version = new Version();
            int servicePack;
            GetFrameworkVersion(out version, out servicePack);
            return version;
        }

        /// <summary>
        /// 获取最高版本
        /// </summary>
        internal static DotNetVersion GetMaxVersion()
        {
            DotNetVersion maxVersion = null;

            foreach (DotNetVersion item in GetAllVersions())
            {
                // The first entry seeds the maximum, and only a strictly greater Version replaces
                // it. Among equal versions the first one listed wins, an empty list gives null,
                // and 4.0, 4.8, 3.5 give 4.8.
                if (maxVersion == null)
                {
                    maxVersion = item;
                }
                else if (item.Version > maxVersion.Version)
                {
                    maxVersion = item;
                }
            }

            return maxVersion;
        }

        /// <summary>
        /// 获取所有安装并兼容的CLR版本
        /// </summary>
        /// <returns>CLR版本集合</returns>
        internal static List<DotNetVersion> GetAllVersions()
        {
            // An instance is created only because the reading methods are instance methods; it
            // keeps no state.
            EnvironmentVersions env = new EnvironmentVersions();
            return env.InternalGetAllVersions();
        }

        private List<DotNetVersion> InternalGetAllVersions()
        {
            List<DotNetVersion> list = new List<DotNetVersion>();

            try
            {
                // Opened read-only. If the key does not exist, OpenSubKey returns null,
                // GetSubKeyNames then throws, and the outer catch turns that into an empty list.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\NET Framework Setup\NDP", false))
                {
                    foreach (string subkeyName in regKey.GetSubKeyNames())
                    {
                        if (!string.IsNullOrEmpty(subkeyName))
                        {
                            // Names are compared in lower case, so "V3.5" is treated like "v3.5",
                            // and the prefix tests also match longer names such as "v2.0.50727".
                            string loweredSubKeyName = subkeyName.ToLower();

                            // A failure inside one subkey drops only that subkey's entries.
                            try
                            {
                                if (loweredSubKeyName.StartsWith("v2.0"))
                                {
                                    list.Add(new DotNetVersion()
                                    {
                                        Version = new Version(2, 0),
                                        ServicePack = GetServicePackNumber(regKey, subkeyName),
                                        IsFullVersion = true
                                    });
                                }
                                else if (loweredSubKeyName.StartsWith("v3.0"))
                                {
                                    list.Add(new DotNetVersion()
                                    {
                                        Version = new Version(3, 0),
                                        ServicePack = GetServicePackNumber(regKey, subkeyName),
                                        IsFullVersion = true
                                    });
                                }
                                else if (loweredSubKeyName.StartsWith("v3.5"))
                                {
                                    list.Add(new DotNetVersion()
                                    {
                                        Version = new Version(3, 5),
                                        ServicePack = GetServicePackNumber(regKey, subkeyName),
                                        IsFullVersion = true
                                    });
                                }
                                else if (loweredSubKeyName == "v4")
                                {
                                    //add framework 4.0
                                    DotNetVersion framework40 = new DotNetVersion()
                                    {
                                        Version = new Version(4, 0),
                                        ServicePack = 0,
                                        IsFullVersion = false
                                    };

                                    // The v4 name must match exactly, unlike the prefix tests
                                    // above. Version 4.0 is always listed, with IsFullVersion
                                    // false until a Full subkey is found, and these variables
                                    // record which later 4.x release the Version value names.
                                    bool hasFramework45 = false;
                                    bool hasFramework46 = false;
                                    Version framework47or48 = null;

                                    //get 4.5 4.6 4.7 4.8 and full
                                    RegistryKey regKeyV4 = regKey.OpenSubKey(subkeyName);
                                    try
                                    {
                                        // Full is preferred over Client: the loop stops at the
                                        // first subkey named "full" in any case and switches the
                                        // subkey read below.
                                        string[] v4SubKey = regKeyV4.GetSubKeyNames();
                                        string subUriString = "Client";
                                        if (v4SubKey != null)
                                        {
                                            foreach (string v4Key in v4SubKey)
                                            {
                                                if (v4Key.ToLower() == "full")
                                                {
                                                    framework40.IsFullVersion = true;
                                                    subUriString = "Full";
                                                    break;
                                                }
                                            }
                                        }
                                        try
                                        {
                                            RegistryKey regKeyV45 = regKeyV4.OpenSubKey(subUriString);
                                            try
                                            {
                                                object version45Object = regKeyV45.GetValue("Version");
                                                // A missing subkey or Version value makes this
                                                // throw, the catch below swallows the exception, and
                                                // only 4.0 is listed.
                                                string version45 = version45Object.ToString();
                                                // Because of the else-if chain only one later
                                                // release is recorded; the prefix is tested on the
                                                // text, so "4.6.2" sets hasFramework46.
                                                if (version45 != null && version45.StartsWith("4.5"))
                                                {
                                                    hasFramework45 = true;
                                                }
                                                else if (version45 != null && version45.StartsWith("4.6"))
                                                {
                                                    hasFramework46 = true;
                                                }
                                                else if (version45 != null && (version45.StartsWith("4.7") || version45.StartsWith("4.8")))
                                                {
                                                    // The first three characters give the major and
                                                    // minor numbers: "4.7.2" becomes "4.7", which
                                                    // becomes Version 4.7, and 4.8 works the same way.
                                                    framework47or48 = new Version(version45.Substring(0, 3));
                                                }
                                            }
                                            finally
                                            {
                                                if (regKeyV45 != null)
                                                {
                                                    regKeyV45.Dispose();
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    finally
                                    {
                                        // If the v4 subkey could not be opened, the exception
                                        // passes through this finally to the per-subkey catch, and
                                        // nothing is listed for v4.
                                        if (regKeyV4 != null)
                                        {
                                            regKeyV4.Dispose();
                                        }
                                    }


                                    // 4.0 is added first. The later 4.x entries copy its
                                    // IsFullVersion, so they count as full only when a Full subkey
                                    // was present.
                                    list.Add(framework40);
                                    //add framework 4.5
                                    if (hasFramework45)
                                    {
                                        list.Add(new DotNetVersion()
                                        {
                                            Version = new Version(4, 5),
                                            ServicePack = 0,
                                            IsFullVersion = framework40.IsFullVersion
                                        });
                                    }

                                    if (hasFramework46)
                                    {
                                        list.Add(new DotNetVersion()
                                        {
                                            Version = new Version(4, 6),
                                            ServicePack = 0,
                                            IsFullVersion = framework40.IsFullVersion
                                        });
                                    }

                                    if (framework47or48 != null)
                                    {
                                        list.Add(new DotNetVersion()
                                        {
                                            Version = framework47or48,
                                            ServicePack = 0,
                                            IsFullVersion = framework40.IsFullVersion
                                        });
                                    }

                                }
                                else if (loweredSubKeyName.StartsWith("v5.0"))
                                {
                                    // No service pack is read for v5.0.
                                    list.Add(new DotNetVersion()
                                    {
                                        Version = new Version(5, 0),
                                        ServicePack = 0,
                                        IsFullVersion = true
                                    });
                                }

                            }
                            catch
                            {

                            }

                        }
                    }
                }
            }
            catch
            {
            }
            // Entries follow the registry's subkey order, not version order.
            return list;
        }

        private int GetServicePackNumber(RegistryKey regKey, string subkeyName)
        {
            try
            {
                using (RegistryKey subKey = regKey.OpenSubKey(subkeyName))
                {
                    object regObject = subKey.GetValue("SP");
                    // The SP value must be a boxed int (a DWORD). A missing subkey or value, or a
                    // value of any other type, throws and gives 0.
                    return (int)regObject;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取已安装的最高.NET Compact Framework的版本
        /// </summary>
        /// <param name="version">最高版本对应的版本号</param>
        /// <param name="servicePack">最高版本对应的sp号</param>
        /// <returns>获取成功，则返回True</returns>
        internal static bool GetCompactFrameworkVersion(out Version version, out int servicePack)
        {
            // Always reports failure, with version 0.0.0 and service pack 0.
            version = new Version(0, 0, 0);
            servicePack = 0;

            return false;
        }

        /// <summary>
        /// 获取安装了的Silverlight的版本
        /// </summary>        
        /// <returns>安装的版本号</returns>
        /// <para>出错时，版本号为0.0.0.0</para>
        internal static Version GetSilverlightVersion()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(SLROOTKEY, false))
                {
                    // A missing key, or a value that is not a version string, throws and makes the
                    // method return Version(0, 0).
                    string strVer = (string)regKey.GetValue("Version");
                    return new Version(strVer);
                }
            }
            catch
            {
                return new Version(0, 0);
            }
        }


    }
}
