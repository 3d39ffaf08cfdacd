/*
 * Shared constants for folder names, file extensions, service endpoints, default ports, protocol
 * version numbers and the share-size limit.
 */
namespace Dalrarel.renbeRo.Core
{
    /// <summary>
    /// Ports 6200 and 6201 are the fallbacks in renbeRoConfig.GetPort and lie inside its 1000 to
    /// 9999 range; DEFAULT_UDP_PORT is also the target of LAN probes. MAX_SHARE_FILE_SIZE uses long
    /// arithmetic: 1024 × 1024 × 20 = 20,971,520 bytes.
    /// </summary>
    class Constants
    {
        /// <summary>
        /// 应用程序目录
        /// </summary>
        internal const string APPLICATION_FOLDER = "DralarenShare";

        /// <summary>
        /// 下载的新版本在这个目录
        /// </summary>
        internal const string APPLICATION_NEWVER_FOLDER = "DralarenShare\\LatestVersion";


        /// <summary>
        /// 任务文件的后缀
        /// </summary>
        internal const string TASK_INFO_FILE_EXT = ".task";

        /// <summary>
        /// 临时文件的默认后缀
        /// </summary>
        internal const string TEMP_FILE_EXTENSION = ".IXTEMP";

        /// <summary>
        /// 交换服务的URL
        /// </summary>
        internal const string DATA_SWAP_SERVER_URL = "http://www.peerhub.example/renbero/peers/swap/";

        /// <summary>
        /// 升级服务的URL
        /// </summary>
        internal const string UPGRADE_SERVICE_URL = @"http://www.peerhub.example/renbeRo/upgrade/";

        

        /// <summary>
        /// 默认的UDP监听端口
        /// </summary>
        internal const int DEFAULT_UDP_PORT = 6200;

        /// <summary>
        /// 默认的TCP监听端口
        /// </summary>
        internal const int DEFAULT_TCP_PORT = 6201;



        /// <summary>
        /// 协议版本
        /// </summary>
        internal const int PROTOCOL_VERSION = 10;

        /// <summary>
        /// 兼容协议版本
        /// </summary>
        internal const int COMPATIBLE_PROTOCOL_VERSIOIN = 10;


        /// <summary>
        /// 最大分享文件的大小
        /// 20M
        /// </summary>
        internal const long MAX_SHARE_FILE_SIZE = 1024L * 1024L * 20;


    }
}
