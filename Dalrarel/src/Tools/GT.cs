/*
 * Holds small helpers built only on the framework: assembly and folder paths, starting a process
 * from a command line, the date and tick seconds, clamping and step lookup, invariant-culture
 * parsing with defaults, hex and MD5 strings, and IPv4 LAN checks. Every member is static and
 * keeps no state between calls.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 通用工具：字符串转换、十六进制、日期、目录、进程和IP地址。
    /// ZalveRo5也编译此文件，所以这里只用框架本身的类。
    /// </summary>
    internal static class GT
    {
        #region 版本和目录
        /// <summary>
        /// 包含GT的程序集的版本
        /// </summary>
        internal static Version AssemblyVersion
        {
            get { return typeof(GT).Assembly.GetName().Version; }
        }

        /// <summary>
        /// 包含GT的程序集所在的目录
        /// </summary>
        internal static string ApplicationFolder
        {
            get { return Path.GetDirectoryName(typeof(GT).Assembly.Location); }
        }

        /// <summary>
        /// 特殊目录下子目录中的文件路径，子目录不存在时创建它；文件名为空时返回子目录本身。
        /// </summary>
        internal static string SpecialFolderFile(Environment.SpecialFolder folder, string subFolder, string fileName = "")
        {
            // The subfolder is created here, so callers can write to the returned path at once.
            string path = Path.Combine(Environment.GetFolderPath(folder), subFolder);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// 启动命令行，命令行为可执行文件加参数，如 "c:\a.exe -1.0.0.0"
        /// </summary>
        internal static void StartProcess(string commandLine)
        {
            string fileName = commandLine.Trim();
            string arguments = string.Empty;
            int p = fileName.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (p > 0 && p + 4 < fileName.Length)
            {
                arguments = fileName.Substring(p + 4).Trim();
                fileName = fileName.Substring(0, p + 4);
            }
            // With UseShellExecute false the file is started directly, so it must name an
            // executable and not a document.
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
        }
        #endregion

        #region 时间
        /// <summary>
        /// 今天的日期，格式为yyyyMMdd，如20120501
        /// </summary>
        internal static int IntDate
        {
            get
            {
                DateTime now = DateTime.Now;
                // Packs the local date into one decimal number, so later days compare greater as
                // plain integers.
                return now.Year * 10000 + now.Month * 100 + now.Day;
            }
        }

        /// <summary>
        /// 系统启动后经过的秒数
        /// </summary>
        internal static int TickCountInSecond
        {
            // Masking off the sign bit keeps the value non-negative after Environment.TickCount
            // turns negative, so the result stays between 0 and int.MaxValue / 1000 and drops back
            // toward 0 when the counter wraps.
            get { return (Environment.TickCount & int.MaxValue) / 1000; }
        }
        #endregion

        #region 数值
        /// <summary>
        /// 把value限制在min和max之间
        /// </summary>
        internal static int EnsureRange(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        /// <summary>
        /// 分段取值：steps为成对的(界限, 结果)，按顺序返回第一个value小于其界限的结果，都不小于时返回defaultValue。
        /// 如 StepCase(count, 600, 2, 30, 5, 60)：count小于2得30，小于5得60，否则600。
        /// </summary>
        internal static T StepCase<T>(int value, T defaultValue, params T[] steps)
        {
            // Walks steps two at a time as (limit, result) pairs. Each limit goes through
            // Convert.ToInt32, so T must be a numeric type Convert accepts, and an odd trailing
            // element is ignored. In the summary's example, count 3 is not below 2 but is below 5,
            // so the result is 60.
            for (int i = 0; i + 1 < steps.Length; i += 2)
            {
                if (value < Convert.ToInt32(steps[i], CultureInfo.InvariantCulture))
                    return steps[i + 1];
            }
            return defaultValue;
        }
        #endregion

        #region 字符串转换
        /// <summary>
        /// These parsers use the invariant culture, so stored strings read the same on every
        /// locale; null or malformed input gives the default instead of throwing.
        /// </summary>
        internal static int StringToIntDef(string s, int defaultValue)
        {
            int v;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        internal static long StringToIntDef(string s, long defaultValue)
        {
            long v;
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        internal static float StringToFloatDef(string s, float defaultValue)
        {
            float v;
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        internal static DateTime StringToDateTimeDef(string s, DateTime defaultValue)
        {
            DateTime v;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out v) ? v : defaultValue;
        }
        #endregion

        #region 十六进制和MD5
        internal static string BytesToHex(byte[] data)
        {
            if (data == null)
                return string.Empty;
            // Writes two uppercase hex digits per byte, so the string is twice the array length;
            // null gives an empty string.
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        internal static byte[] HexToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return new byte[0];
            // Reads pairs of hex digits: an odd trailing character is dropped, and a pair that is
            // not hex makes Convert.ToByte throw.
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return data;
        }

        internal static string MD5StringOfBytes(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The 16-byte digest becomes a 32-character uppercase hex string.
                return BytesToHex(md5.ComputeHash(data));
            }
        }
        #endregion

        #region IP地址
        /// <summary>
        /// 是否为局域网(私有)地址：10.x.x.x、172.16-31.x.x、192.168.x.x
        /// </summary>
        internal static bool IsLanIP(string ip)
        {
            IPAddress address;
            // Only IPv4 is checked; IPv6 and text that does not parse count as not LAN.
            if (!IPAddress.TryParse(ip, out address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return false;
            byte[] b = address.GetAddressBytes();
            // For 172, only the second byte is tested, so 172.16 through 172.31 match.
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168);
        }

        /// <summary>
        /// 局域网发现要发送的地址：ip所在的/24网段中除它自己以外的所有地址
        /// </summary>
        internal static string[] GetBroadcastIPs(string ip)
        {
            byte[] b = IPAddress.Parse(ip).GetAddressBytes();
            string prefix = string.Format("{0}.{1}.{2}.", b[0], b[1], b[2]);
            string[] ips = new string[253];
            int n = 0;
            for (int i = 1; i < 255; i++)
            {
                if (i != b[3])
                    ips[n++] = prefix + i;
            }
            return ips;
        }
        #endregion
    }
}
