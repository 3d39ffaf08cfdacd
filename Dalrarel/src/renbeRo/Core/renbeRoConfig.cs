/*
 * Reads and writes this instance's persistent settings through a Configuration object kept in a
 * per-user file. The folder is created on first use, and the code starts from an empty file when
 * the existing one cannot be loaded. Getters apply defaults and limits, and some write corrected
 * values back: InstanceID is generated once and stored, and out-of-range ports and start counts
 * are reset. Callers open it in a using block, as ActivePeerService does, so Dispose releases the
 * Configuration.
 */
using System;
using System.IO;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core
{
    class renbeRoConfig : IDisposable
    {
        /// <summary>
        /// Bounds checked by GetPort and enforced again in SetPort; a stored 80 or 12000 is
        /// replaced by the default.
        /// </summary>
        const int MIN_PORT_NUMBER = 1000;
        const int MAX_PORT_NUMBER = 9999;

        Configuration config;

        /// <summary>
        /// 构造函数
        /// </summary>
        internal renbeRoConfig()
        {
            // Path built by GT.SpecialFolderFile from the ApplicationData folder,
            // APPLICATION_FOLDER and config.xcf.
            string configFile = GT.SpecialFolderFile(Environment.SpecialFolder.ApplicationData, Constants.APPLICATION_FOLDER, "config.xcf");

            FileInfo fi = new FileInfo(configFile);
            string dir = fi.Directory.FullName;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            try
            {
                // The second argument tells Configuration whether the file already exists.
                config = new Configuration(configFile, fi.Exists);
            }
            catch
            {   //如果读取出错了，就直接将配置文件删除吧
                if (File.Exists(configFile))
                {
                    // Setting only Archive clears ReadOnly and every other attribute, so
                    // File.Delete is not refused for a read-only file.
                    File.SetAttributes(configFile, FileAttributes.Archive);
                    File.Delete(configFile);
                }

                // After a failed load the settings start empty, so every getter below falls back
                // to its default.
                config = new Configuration(configFile, false);
            }

        }

        /// <summary>
        /// 机器ID
        /// </summary>
        internal string MathineID
        {
            get
            {
                // Read from ProductMonitor on every call and never stored in this file.
                return ProductMonitor.GetMachineID();
            }
        }

        /// <summary>
        /// 实例ID
        /// </summary>
        internal string InstanceID
        {
            get
            {
                string instanceID = config.GetString("InstanceID");
                if (string.IsNullOrEmpty(instanceID))
                {
                    // The N format gives 32 hex digits without hyphens, made upper case; it is
                    // stored at once so later reads return the same ID.
                    instanceID = Guid.NewGuid().ToString("N").ToUpper();

                    config.SetString("InstanceID", instanceID);
                    RenbeRoLog.Log("Create a new InstanceID: "+instanceID);
                }
                return instanceID;
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        internal string PeerName
        {
            get
            {
                // Returns the stored text as is; the length rules apply only when setting.
                return config.GetString("PeerName");
            }
            set
            {
                // Null becomes empty, other values are trimmed and then cut to 20 characters, e.g.
                // "  desk-machine-in-lab-room-2  " is stored as "desk-machine-in-lab-".
                if (value == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = value.Trim();
                }
                if (value.Length > 20)
                {
                    value = value.Substring(0, 20);
                }
                config.SetString("PeerName", value);
            }
        }

        internal string CustomName
        {
            get
            {
                return config.GetString("CustomName");
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = value.Trim();
                }

                // The same rules as PeerName, with a 50-character limit.
                if (value.Length > 50)
                {
                    value = value.Substring(0, 50);
                }
                config.SetString("CustomName", value);
            }
        }



        /// <summary>
        /// 得到一个目录
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetFolder(string key)
        {
            // Returns the stored path unchanged; no existence check is made.
            return config.GetString(key);
        }

        /// <summary>
        /// 文件分享目录
        /// </summary>
        internal string ShareFolder
        {
            get
            {
                return GetFolder("ShareFolder");
            }
            set
            {
                // Stored without validation.
                config.SetString("ShareFolder", value);
            }
        }

        /// <summary>
        /// 下载文件保存目录
        /// </summary>
        internal string DownloadFolder
        {
            get
            {
                return GetFolder("DownloadFolder");
            }
            set
            {
                config.SetString("DownloadFolder", value);
            }
        }

        /// <summary>
        /// 取端口
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultPort"></param>
        /// <returns></returns>
        private int GetPort(string key, int defaultPort)
        {
            int port = config.GetInt(key);
            // A value outside 1000 to 9999 is replaced by the default and written back, so the
            // next read finds a valid port.
            if (port < MIN_PORT_NUMBER || port > MAX_PORT_NUMBER)
            {
                port = defaultPort;
                SetPort(key, port); //用默认值初始化一次。
            }
            return port;
        }

        /// <summary>
        /// 设置端口
        /// </summary>
        /// <param name="key"></param>
        /// <param name="port"></param>
        private void SetPort(string key, int port)
        {
            // The value passes through GT.EnsureRange with the same bounds before it is stored.
            port = GT.EnsureRange(port, MIN_PORT_NUMBER, MAX_PORT_NUMBER);
            config.SetInt(key, port);
        }

        /// <summary>
        /// UDP通讯端口
        /// </summary>
        internal int UDPPort
        {
            get
            {
                // Falls back to 6200 when the stored value is out of range.
                return GetPort("UDPPort", Constants.DEFAULT_UDP_PORT);
            }
            set
            {
                SetPort("UDPPort", value);
            }
        }

        /// <summary>
        /// TCP通讯端口
        /// </summary>
        internal int TCPPort
        {
            get
            {
                // Falls back to 6201 when the stored value is out of range.
                return GetPort("TCPPort", Constants.DEFAULT_TCP_PORT);
            }
            set
            {
                SetPort("TCPPort", value);
            }
        }

        /// <summary>
        /// 是否允许UPnP
        /// </summary>
        internal bool EnableUPNP
        {
            get
            {
                return config.GetBool("EnableUPNP");
            }
            set
            {
                config.SetBool("EnableUPNP", value);
            }
        }

        /// <summary>
        /// 发送缓冲区大小
        /// </summary>
        internal int SendBufferMBytes
        {
            get
            {
                // Stored under the key SendBufferSize, not the property name, and no range check
                // is applied.
                return config.GetInt("SendBufferSize");
            }
            set
            {
                config.SetInt("SendBufferSize", value);
            }
        }

        /// <summary>
        /// 接受缓冲区大小
        /// </summary>
        internal int ReciveBufferMBytes
        {
            get
            {
                // Stored under the key ReceiveBufferSize, with no range check.
                return config.GetInt("ReceiveBufferSize");
            }
            set
            {
                config.SetInt("ReceiveBufferSize", value);
            }
        }

        /// <summary>
        /// 此程序已经启动的次数
        /// </summary>
        internal int StartCount
        {
            get
            {
                int c = config.GetInt("StartCount");
                // Values outside 1 to 1,000,000 are reset to 1 and written back through the setter
                // before returning.
                if (c < 1 || c > 1000000)
                {
                    StartCount = c = 1;
                }
                return c;
            }
            set
            {
                // Stores the value as given; the range check happens only on read.
                config.SetInt("StartCount", value);
            }
        }

        /// <summary>
        /// 注册标志
        /// </summary>
        internal int RegisterID
        {
            get
            {
                return config.GetInt("RegisterID");
            }
            set
            {
                config.SetInt("RegisterID", value);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Disposes the wrapped Configuration; the object should not be used afterwards.
            config.Dispose();
        }

        #endregion
    }
}
