using System;

namespace ZalveRo
{
    class AppInfo
    {
        internal static string VersionText
        {
            get { return Version.ToString(); }
        }

        /// <summary>
        /// Version of the assembly containing AppInfo. If reflection fails, it falls back to
        /// 0.0.0.0.
        /// </summary>
        internal static Version Version
        {
            get
            {
                try
                {
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch {}

                return new Version(0, 0, 0, 0); 
            }
        }
    }
}
