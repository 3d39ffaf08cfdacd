/*
 * Holds application-wide constants: the startup window's mutex name and timeout, string
 * identifiers, executable file names, folder names, expiry values, and the sentinel coordinates
 * that mark a pass or a resignation. POINT_VALUE_PASS and POINT_VALUE_RESIGN are negative, so
 * Stone.IsOnBoard reports false for any stone that carries them.
 */
namespace ZalveRo.Common
{
    public class Constants
    {
        #region Work with Startup Window

        /// <summary>
        /// 已有一个实例在运行时，启动新进程时关闭启动时窗口的信号量标识
        /// </summary>
        public const string STARTUP_WINDOW_CLOSED_ID = @"ZalveRo.Splash.Mutex";
        /// <summary>
        /// 启动时窗口最长显示秒数，超时即尝试自动关闭
        /// </summary>
        public const int STARTUP_WINDOWS_WAIT_SECONDS = 20;

        #endregion

        public const string SOLVIZA_ID = @"ZalveRo.Service.v5";
        public const string LORVOTRA_APPID = @"ZalveRo.v5";

        /// <summary>
        /// C#程序可执行文件名
        /// </summary>
        public const string ApplicationExeName = @"ZalveRo5.exe";

        /// <summary>
        /// WIN32程序可执行文件名
        /// </summary>
        public const string ApplicationExeNameW32 = @"LorvotraWin32.exe";

        /// <summary>
        /// 高清直播程序可执行文件名
        /// </summary>
        public const string ApplicationiXare = @"GoShare.exe";

        #region Folders and Files and settings
        /// <summary>
        /// 本地日志目录
        /// </summary>
        public const string LOCAL_LOG_FOLDER = @"ZalveRoLog";
        /// <summary>
        /// FileFolderHelper.EngineRootFolder joins this name under the application folder to form
        /// the root of all engine folders.
        /// </summary>
        public const string ENGINE_FOLDER = @"Engines";
        #endregion

        /// <summary>
        /// 声明一个PASS的点坐标值
        /// </summary>
        public const int POINT_VALUE_PASS = -1;
        /// <summary>
        /// 声明一个Resign的点坐标值
        /// </summary>
        public const int POINT_VALUE_RESIGN = -2;

        #region Expire date for temperary version

        public const int GO_NODE_EXPIRE_DATE = 20150101;
        public const int APPLICATION_EXPIRE_DATE = 20160101;

        #endregion
    }
}
