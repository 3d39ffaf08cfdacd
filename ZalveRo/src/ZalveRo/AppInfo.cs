/*
 * Static helpers that forward to GT, FileFolderHelper and LocalLogger, plus the version number of
 * the executing assembly.
 */
using System;
using Dalrarel.Tools;
using ZalveRo.Common;

namespace ZalveRo
{
    class AppInfo
    {
        /// <summary>
        /// 今天的日期，格式为yyyyMMdd
        /// </summary>
        internal static int si
        {
            get { return GT.IntDate; }
        }

        /// <summary>
        /// 应用程序所在的目录
        /// </summary>
        internal static string pF
        {
            get { return FileFolderHelper.ApplicationFolder; }
        }

        /// <summary>
        /// 把文本写进本地日志
        /// </summary>
        internal static void jz(string text)
        {
            LocalLogger.Log(LogType.Message, text);
        }

        internal static string VersionText
        {
            get { return Version.ToString(); }
        }

        internal static Version Version
        {
            get
            {
                try
                {
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch {}

                // Used when reading the assembly name throws, so Version never returns null and
                // VersionText then shows 0.0.0.0.
                return new Version(0, 0, 0, 0); 
            }
        }
    }
}
