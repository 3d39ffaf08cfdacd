namespace ZalveRo
{
    using System;

    internal class AppInfo
    {
        internal static string VersionText => Version.ToString();

        internal static Version Version
        {
            get
            {
                try
                {
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch
                {
                    return new Version(5, 0, 0, 0);
                }

            }
        }
    }
}
