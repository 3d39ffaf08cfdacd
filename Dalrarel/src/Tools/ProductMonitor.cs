/*
 * Registers this product instance once with a monitor web service, from a background thread the
 * constructor starts. The thread waits a start delay, asks the subclass for MonitorInformation,
 * waits the configured delay, then tries Register up to RegisterRetryTimes + 1 times a minute
 * apart and reports the first positive ID through OnRegistered. Dispose sets an event that ends
 * any of these waits early, and the thread then returns without further calls. All exceptions on
 * the thread are swallowed.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 产品监控需要的信息，由ProductMonitor的子类填写
    /// </summary>
    internal class MonitorInformation
    {
        /// <summary>
        /// 本实例是否已经注册过
        /// </summary>
        internal bool RegisterProduct;
        /// <summary>
        /// 启动后延迟多少秒才注册
        /// </summary>
        internal int RegisterDelaySeconds;
        /// <summary>
        /// 注册失败时重试的次数
        /// </summary>
        internal int RegisterRetryTimes;
        /// <summary>
        /// 是否报告活动(当前的监控服务只有注册)
        /// </summary>
        internal bool ReportActive;
        internal string ProductID;
        internal string InstanceID;
        internal string PeerName;
        internal string CustomName;
        internal string CustomInformation;
        /// <summary>
        /// 服务的IP和端口，"?端口"表示IP由监控服务看到的地址决定
        /// </summary>
        internal string ServiceIPPort;
    }

    /// <summary>
    /// 产品监控：在后台线程上向子类要监控信息，到时向监控服务注册本实例
    /// 注册: GET {MONITOR_SERVICE_URL}register?product=&amp;instance=&amp;machine=&amp;version=&amp;peer=&amp;custom=&amp;info=&amp;service=
    /// 返回的正文是注册号(大于0的整数)
    /// </summary>
    internal abstract class ProductMonitor : IDisposable
    {
        internal const string MONITOR_SERVICE_URL = "http://www.update-server.example/monitor/";
        /// <summary>
        /// This is the wait between failed attempts, and it also ends early on Dispose.
        /// </summary>
        const int RETRY_INTERVAL_SECONDS = 60;
        /// <summary>
        /// 等程序启动完(它也在读写配置)再要监控信息：同时读写时配置文件会读坏而被删掉
        /// </summary>
        const int START_DELAY_SECONDS = 5;

        /// <summary>
        /// Signalled only by Dispose; every wait in Run uses it, so disposal stops the thread at
        /// its next wait.
        /// </summary>
        private readonly ManualResetEvent disposed = new ManualResetEvent(false);

        protected ProductMonitor()
        {
            // It is a background thread, so a pending registration does not keep the process
            // alive.
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 取得监控信息；cancelAll为true时不做任何监控
        /// </summary>
        protected abstract void OnGetMonitorInformation(out MonitorInformation monitorInfo, ref bool cancelAll);

        /// <summary>
        /// 注册成功，得到注册号
        /// </summary>
        protected abstract void OnRegistered(int registerID);

        private void Run()
        {
            try
            {
                if (disposed.WaitOne(TimeSpan.FromSeconds(START_DELAY_SECONDS)))
                {
                    return;
                }
                MonitorInformation info;
                bool cancelAll = false;
                OnGetMonitorInformation(out info, ref cancelAll);
                // Stops here when the subclass cancels, gives no information, or reports this
                // instance as already registered.
                if (cancelAll || info == null || info.RegisterProduct)
                {
                    return;
                }
                // A negative delay is treated as 0.
                if (disposed.WaitOne(TimeSpan.FromSeconds(Math.Max(0, info.RegisterDelaySeconds))))
                {
                    return;
                }
                // Using <= means RegisterRetryTimes 2 gives three attempts, with a wait after each
                // failure, the last one included.
                for (int i = 0; i <= info.RegisterRetryTimes; i++)
                {
                    int registerID = Register(info);
                    if (registerID > 0)
                    {
                        OnRegistered(registerID);
                        return;
                    }
                    if (disposed.WaitOne(TimeSpan.FromSeconds(RETRY_INTERVAL_SECONDS)))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 向监控服务注册，失败时返回0
        /// </summary>
        internal static int Register(MonitorInformation info)
        {
            try
            {
                NameValueCollection query = new NameValueCollection();
                query["product"] = info.ProductID;
                query["instance"] = info.InstanceID;
                query["machine"] = GetMachineID();
                query["version"] = GT.AssemblyVersion.ToString();
                query["peer"] = info.PeerName;
                query["custom"] = info.CustomName;
                query["info"] = info.CustomInformation;
                query["service"] = info.ServiceIPPort;
                using (WebClient wc = new WebClient())
                {
                    //WebClient不编码QueryString的值
                    foreach (string key in query.AllKeys)
                    {
                        // Nulls become empty strings first, because Uri.EscapeDataString throws on
                        // null.
                        query[key] = Uri.EscapeDataString(query[key] ?? string.Empty);
                    }
                    wc.QueryString = query;
                    string response = wc.DownloadString(MONITOR_SERVICE_URL + "register");
                    // Any reply that is not an integer gives 0, and Run treats that as a failure.
                    return GT.StringToIntDef((response ?? string.Empty).Trim(), 0);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 本机稳定的标识：机器名、系统、处理器数和网卡地址的MD5
        /// </summary>
        internal static string GetMachineID()
        {
            // Builds "name|platform|count|mac" and hashes it, so the ID is a 32-character hex
            // string that stays the same while these values do.
            StringBuilder sb = new StringBuilder();
            sb.Append(Environment.MachineName).Append('|').Append(Environment.OSVersion.Platform)
                .Append('|').Append(Environment.ProcessorCount);
            // If the network interfaces cannot be read, the ID is built from the first three
            // values alone.
            try
            {
                foreach (System.Net.NetworkInformation.NetworkInterface ni in
                    System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = ni.GetPhysicalAddress().ToString();
                    // Only the first interface with a non-empty address that is not all zeros is
                    // used, so enumeration order decides which one.
                    if (!string.IsNullOrEmpty(mac) && mac.Trim('0').Length > 0)
                    {
                        sb.Append('|').Append(mac);
                        break;
                    }
                }
            }
            catch { }
            return GT.MD5StringOfBytes(Encoding.UTF8.GetBytes(sb.ToString()));
        }

        public virtual void Dispose()
        {
            disposed.Set();
        }
    }
}
