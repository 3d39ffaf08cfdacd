/*
 * Reports total physical memory in megabytes. On Unix it reads /proc/meminfo, elsewhere it uses
 * the framework's ComputerInfo, and any failure or missing line returns 0.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 硬件信息
    /// </summary>
    internal static class HardwareInfo
    {
        /// <summary>
        /// 物理内存的大小(MB)，取不到时为0
        /// </summary>
        internal static ulong GetPhysicalMemoryInMB()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix && File.Exists("/proc/meminfo"))
                {
                    //Mono下: "MemTotal:       16318412 kB"
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    {
                        if (line.StartsWith("MemTotal:"))
                        {
                            string[] parts = line.Substring(9).Trim().Split(' ');
                            // The MemTotal value is in kB, so dividing by 1024 gives MB: 16318412
                            // kB becomes 15935 MB by integer division.
                            return ulong.Parse(parts[0]) / 1024;
                        }
                    }
                    return 0;
                }
                // TotalPhysicalMemory is in bytes, so it is divided by 1024 twice.
                return GetTotalPhysicalMemory() / 1024 / 1024;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Windows下由框架取得；单独成一个方法，Mono下不会加载Microsoft.VisualBasic
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ulong GetTotalPhysicalMemory()
        {
            return new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
        }
    }
}
