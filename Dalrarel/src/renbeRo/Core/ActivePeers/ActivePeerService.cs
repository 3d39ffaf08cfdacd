/*
 * Keeps a lock-guarded table of known peers keyed by PeerID and grows it through several discovery
 * paths. The SYS_Clock message drives UDP probes to LAN addresses, swaps with recently active
 * peers and calls to PeerSwapService, and incoming PI_PEER_SWAP messages bring peer lists of their
 * own. Every path ends in AddPeerInfo, which filters bad entries and notifies observers when a new
 * peer appears. Outgoing swap messages are built by PeersHelper, which reads this service back
 * through the static TheActivePeerService, so the constructor must finish before any swap message
 * is created.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core.SystemMessages;
using Dalrarel.renbeRo.Core.Connections;

namespace Dalrarel.renbeRo.Core.ActivePeers
{
    /// <summary>
    /// 在线用户发现服务
    /// </summary>
    class ActivePeerService : MessageProcessor
    {
        /// <summary>
        /// Fallback passed to GT.StepCase in the constructor; maxMemoryUsage is compared with the
        /// working set in megabytes.
        /// </summary>
        private const int DEFAULT_MAX_MEMORY_USAGE = 2000;

        /// <summary>
        /// 在线用户
        /// </summary>
        Dictionary<string, PeerInfo> activePeers = new Dictionary<string,PeerInfo>();

        /// <summary>
        /// 订阅的观察者
        /// </summary>
        List<IActivePeerObserver> observers = new List<IActivePeerObserver>();

        /// <summary>
        /// 本机的信息
        /// </summary>
        MPeer myPeerInfo;

        /// <summary>
        /// 下次调用对点发现的时间
        /// </summary>
        int nextCallPeerExchangerTime = 0;

        /// <summary>
        /// 下次在线用户互换的时间
        /// </summary>
        private int nextOnlineExchangeTime = 0;

        /// <summary>
        /// 下次离线用户发现的时间
        /// </summary>
        private int nextOfflineExchangeTime = 0;

        /// <summary>
        /// 本机的IP地址
        /// </summary>
        List<string> localIPs = new List<string>();

        /// <summary>
        /// Set at the end of the constructor; a later instance replaces it.
        /// </summary>
        internal static ActivePeerService TheActivePeerService { get; private set; }

        private int maxMemoryUsage;

        internal ActivePeerService(RenbeRoGate gate)
            : base(gate, Channel.ActivePeerManager)
        {
            this.logModule = Tools.Module.ActivePeer;

            // The config object is disposed when this block ends, so the values needed later are
            // copied into myPeerInfo here.
            using (renbeRoConfig config = new renbeRoConfig())
            {
                myPeerInfo = new MPeer();
                // Maps the UDP port to ServicePort and the TCP port to ExtServicePort; peer
                // records built from an MPeer read them back in that order.
                this.UpdateMyPeerInformation(config.PeerName, config.CustomName, config.UDPPort, config.TCPPort);

                myPeerInfo.MachineID = config.MathineID;
                myPeerInfo.Version = GT.AssemblyVersion.ToString();
                myPeerInfo.ProductID = "RENBERO";
                myPeerInfo.InstanceID = config.InstanceID;
                myPeerInfo.PeerName = config.PeerName;
                myPeerInfo.CustomName = config.CustomName;
                myPeerInfo.CustomInformation = string.Empty;
                myPeerInfo.ActiveUTCTime = DateTime.UtcNow;
                myPeerInfo.ActiveIP = string.Empty;
            }

            // Physical memory in megabytes, a default and six value pairs go to GT.StepCase; the
            // result is the working-set limit in megabytes used by the clock handler.
            maxMemoryUsage = GT.StepCase<int>((int)HardwareInfo.GetPhysicalMemoryInMB(), 
                DEFAULT_MAX_MEMORY_USAGE,
                200, 40,
                500, 50,
                1000, 120,
                2000, 300,
                4000, 700,
                8000, 1500);

            // Only resolves and stores addresses; nothing is sent until the clock handler calls
            // DiscoverLocalPeers.
            InitializeLocalPeers();

            // Assigned last because PeersHelper.CreateSwapMessage reads MyPeerInfo through this
            // property.
            TheActivePeerService = this;
        }

        protected override void ProcessMessage(Messages.Message message)
        {
            switch (message.ID)
            {
                case MessageID.SYS_Clock:
                    int tickSecond = (message as MClock).TickSecond;
                    // Runs on tick-seconds divisible by 10; the inner %30 test narrows OfflineSwap
                    // to multiples of 30.
                    if (tickSecond % 10 == 0)
                    {
                        // Working set bytes divided twice by 1024 gives megabytes, e.g.
                        // 314,572,800 bytes is 300 MB, which forces a collection when
                        // maxMemoryUsage is below 300.
                        if (Environment.WorkingSet / 1024 / 1024 > this.maxMemoryUsage)
                        {
                            GC.Collect();
                        }
                        // With OfflineSwap's own 50-second gate this runs about once a minute: it
                        // runs at 30 (next allowed 80), skips 60, runs at 90 (next 140), skips 120
                        // and runs at 150.
                        if (this.PeersCount < 5 && tickSecond % 30 == 0)
                        {
                            OfflineSwap(tickSecond);
                        }
                    }
                    // Every even second one queued LAN address is probed; three queued addresses
                    // are used up after three probes, and later ticks do nothing.
                    if (tickSecond % 2 == 0)
                    {
                        DiscoverLocalPeers();
                    }
                    break;
                case MessageID.PI_PEER_SWAP:
                    MSwap swapMsg = message as MSwap;
                    if (swapMsg == null)
                    {
                        return;
                    }

                    // Postpones the next OnlineSwap by 10 seconds whenever a swap arrives.
                    nextOnlineExchangeTime += 10;

                    //udp接受端口
                    int udp = swapMsg.UDPPort;
                    // The sender's address is kept as its local IP only when GT.IsLanIP accepts
                    // it; otherwise LocalIP is stored empty.
                    string localIP = swapMsg.Connection.RemoteIP;
                    if (!GT.IsLanIP(localIP))
                    {
                        localIP = string.Empty;
                    }
                    // Over MagicUDP the datagram's real source port replaces the port the sender
                    // announced.
                    if (swapMsg.Connection is MagicUdpConnection)
                    {
                        udp = swapMsg.Connection.RemotePort;
                    }
                    // The sender goes through the seven-argument overload, which refreshes its
                    // ActiveTime. Peers relayed in PeersInformation go through the PeerInfo
                    // overload and keep any ActiveTime already recorded.
                    this.AddPeerInfo(swapMsg.PeerID, swapMsg.PeerName, swapMsg.CustomName, swapMsg.Connection.RemoteIP,
                        localIP, udp, swapMsg.TCPPort);
                    foreach (PeerInfo peerInfo in PeersHelper.DecodePeerInfo(swapMsg.PeersInformation))
                    {
                        this.AddPeerInfo(peerInfo);
                    }

                    // Swaps created by PeersHelper carry Hops 5, so a first swap gets one reply.
                    // The reply has Hops 0 and is not answered, which stops the exchange from
                    // bouncing back and forth.
                    if (swapMsg.Hops > 0)
                    {
                        MSwap ms = CreateSwapMessage(10, GT.TickCountInSecond);
                        ms.Hops = 0;
                        SendMessageOut(message.Connection, ms);
                    }
                    break;
            }
        }

        /// <summary>
        /// 添加一个在线用户
        /// </summary>
        /// <param name="peerID"></param>
        /// <param name="peerName"></param>
        /// <param name="ip"></param>
        /// <param name="udp"></param>
        /// <param name="tcp"></param>
        /// <returns></returns>
        private bool AddPeerInfo(string peerID, string peerName, string customName, string ip, string localIP, int udp, int tcp)
        {
            // Builds the record from directly received data. ActiveTime is assigned after the add
            // because AddPeerInfo(pi) overwrites it. Returns true only for a peer not seen before.
            PeerInfo pi = new PeerInfo(peerID)
            {
                PeerName = peerName,
                CustomName = customName,
                IP = ip,
                LocalIP = localIP,
                UDPPort = udp,
                TCPPort = tcp,
            };
            bool isNewPeer = AddPeerInfo(pi);
            pi.ActiveTime = Now; //直接收到的用户信息，刷新活动时间
            return isNewPeer;
        }

        /// <summary>
        /// 添加一个在线用户
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        private bool AddPeerInfo(PeerInfo pi)
        {
            // Rejects entries without a PeerID, an IP or positive ports, and any entry carrying
            // this instance's own InstanceID; rejected entries return false and notify nobody.
            if (string.IsNullOrEmpty(pi.PeerID)  //A peer without PeerID
                || pi.PeerID == myPeerInfo.InstanceID   //Not myself.
                || string.IsNullOrEmpty(pi.IP)  // Peer without ip address!!
                || pi.UDPPort <= 0 // peer without udp service
                || pi.TCPPort <= 0)  // peer without tcp service
            {
                return false;
            }

            bool isNewPeer = false;
            lock (activePeers)
            {
                // On update the stored ActiveTime is copied over, so relayed information never
                // makes a peer look recently active; Remove then Add replaces the record.
                if (activePeers.ContainsKey(pi.PeerID))
                {
                    //Update peer information!
                    //The Active Time will be replaced by the old info!
                    pi.ActiveTime = activePeers[pi.PeerID].ActiveTime;
                    activePeers.Remove(pi.PeerID);
                }
                else
                {   //New peer information!!
                    isNewPeer = true;
                    pi.ActiveTime = GT.TickCountInSecond;
                    this.Log(string.Format("添加新在线用户:{0}", pi.PeerID));
                }

                activePeers.Add(pi.PeerID,pi);
            }
            // Observers are called after the activePeers lock is released, and only for new peers,
            // not for updates.
            if (isNewPeer)
            {
                this.ActivePeersChanged();
            }
            return isNewPeer;
        }

        /// <summary>
        /// 删除一个不活动的用户信息
        /// </summary>
        /// <param name="pi"></param>
        private void RemovePeerInfo(PeerInfo pi)
        {
            lock (activePeers)
            {
                if (activePeers.ContainsKey(pi.PeerID))
                {
                    activePeers.Remove(pi.PeerID);
                    this.Log(string.Format("删除不活动的用户{0}", pi.PeerID));
                }
            }
            // Raised even when the PeerID was not in the table.
            this.ActivePeersChanged();
        }

        /// <summary>
        /// 取得最近活动的几个用户
        /// </summary>
        /// <param name="activeSeconds"></param>
        /// <returns></returns>
        internal List<PeerInfo> GetMostActivePeers(int activeSeconds)
        {
            List<PeerInfo> result = new List<PeerInfo>();
            lock (activePeers)
            {
                foreach (PeerInfo pi in activePeers.Values)
                {
                    // The comparison is strict: with Now 1000 and activeSeconds 60, ActiveTime 950
                    // is included (50 < 60) but 940 is not.
                    if (Now - pi.ActiveTime < activeSeconds)
                    {
                        result.Add(pi);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 调用PeerExchangeService来查找更多的在线用户
        /// </summary>
        /// <returns></returns>
        internal bool CallPeerExchangeService(int timeInSecond)
        {
            if (timeInSecond < nextCallPeerExchangerTime || GT.IntDate > 20120501)
            {
                return false;
            }

            //调用的间隙越来越长！
            this.nextCallPeerExchangerTime = timeInSecond +
                GT.StepCase<int>(callDalnerexFailedCounts,
                1200, 1, 10, 2, 30, 5, 120, 10, 600);

            try
            {
                List<MPeer> onlinePeers = PeerSwapService.PeerSwap(myPeerInfo, "renbeRoLorvotra");
                // Raised after each PeerSwap call that returns, and never reset, so it feeds every
                // later interval.
                callDalnerexFailedCounts++;

                this.Log(string.Format("从主服务器发现{0}个在线用户", onlinePeers.Count));

                foreach (MPeer peer in onlinePeers)
                {
                    // Peers from the service have no local IP; ServicePort is used as UDP and
                    // ExtServicePort as TCP, matching UpdateMyPeerInformation.
                    AddPeerInfo(peer.InstanceID, peer.PeerName, peer.CustomName, peer.ActiveIP, string.Empty, peer.ServicePort, peer.ExtServicePort);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as false; peers added before the exception
                // stay in the table.
                Log(e);
                return false;
            }
        }

        private int callDalnerexFailedCounts = 0;

        /// <summary>
        /// 查找几个刚刚活动的用户并同他们进行对等交换
        /// </summary>
        /// <param name="tickSecond"></param>
        /// <returns></returns>
        internal bool OnlineSwap(int tickSecond)
        {
            //至少要隔一段时间才能进行一下OnlineSwap。
            if (tickSecond < nextOnlineExchangeTime)
            {
                return false;
            }
            // The timer moves forward even when no connection is found below, so an empty call
            // still waits the full interval, keyed by PeersCount through GT.StepCase.
            nextOnlineExchangeTime = tickSecond + GT.StepCase<int>(PeersCount,
                    1800, 5, 60, 10, 120, 20, 600, 30, 1200, 50, 1800);

            List<Connection> cs = renbeRoGate.GetEstablishedConnections();
            if (cs.Count == 0)
            {
                return false;
            }

            // One message, listing up to 20 peers active in the last 600 seconds, is shared by all
            // connections.
            MSwap ms = CreateSwapMessage(20, tickSecond);
            foreach (Connection con in cs)
            {
                // Only connections whose peer was active in the last 300 seconds receive it; true
                // is returned even if none qualify.
                if((tickSecond - con.Peer.ActiveTime) < 300)  //5分钟以内有过活动
                {
                    SendMessageOut(con, ms);
                }
            }

            return true;
        }

        internal bool OfflineSwap(int tickSec)
        {
            int max = 20; //max offline swap count!
            if (tickSec < nextOfflineExchangeTime)
            {
                return false;
            }
            // The next run is allowed 50 seconds after this one.
            nextOfflineExchangeTime = tickSec + 50; //update next discover time...

            this.Log("从已经发现的用户中查找更多的在线用户");

            MSwap ms = CreateSwapMessage(10, tickSec);

            // The lock is held while sending, so AddPeerInfo and readers wait until the loop ends.
            lock (activePeers)
            {
                foreach (PeerInfo pi in activePeers.Values)
                {
                    // Peers silent for more than 600 seconds are skipped and do not count toward
                    // max.
                    if ((tickSec - pi.ActiveTime) > 600)
                        continue;

                    this.DirectSend(pi.IP, pi.UDPPort, ms);
                    // Pre-decrement: with max 20 the loop stops right after the 20th send.
                    if (--max < 1)
                    {
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 清理过期的用户
        /// </summary>
        /// <param name="tickSec"></param>
        /// <returns></returns>
        internal int CleanOldPeers(int tickSec)
        {
            List<PeerInfo> peers;
            lock (activePeers)
            {
                // Snapshot under the lock, then removal outside it, because RemovePeerInfo takes
                // the lock itself and notifies observers.
                peers = new List<PeerInfo>(activePeers.Values);
            }

            int count = 0;
            foreach (PeerInfo pi in peers)
            {
                // At tick 5000 a peer with ActiveTime 3100 (1900 seconds silent) is removed, one
                // with 3300 stays.
                if ((tickSec - pi.ActiveTime) > 1800)//Remove the old
                {
                    RemovePeerInfo(pi);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 创建交换消息
        /// </summary>
        /// <param name="max"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        internal MSwap CreateSwapMessage(int max, int time)
        {
            List<PeerInfo> result = new List<PeerInfo>();
            lock (activePeers)
            {
                foreach (PeerInfo pi in activePeers.Values)
                {
                    // Selection follows dictionary order, not recency: the first max peers active
                    // within 600 seconds are taken.
                    if ((time - pi.ActiveTime) > 600)
                    {   //保留最近10分钟活动过的用户...
                        continue;
                    }
                    result.Add(pi);
                    if (--max < 1)
                    {
                        break;
                    }
                }
            }
            // PeersHelper may drop more peers so the encoded list fits 800 characters.
            return PeersHelper.CreateSwapMessage(result);
        }

        internal int PeersCount
        {
            get
            {
                lock (activePeers)
                {
                    return activePeers.Count;
                }
            }
        }

        internal MPeer MyPeerInfo
        {
            get
            {
                return myPeerInfo;
            }
        }

        /// <summary>
        /// Changes only the in-memory record that later swaps are built from; nothing is written to
        /// the config.
        /// </summary>
        internal void UpdateMyPeerInformation(string peerName, string customName, int udp, int tcp)
        {
            this.myPeerInfo.PeerName = peerName;
            this.myPeerInfo.CustomName = customName;
            this.myPeerInfo.ServicePort = udp;
            this.myPeerInfo.ExtServicePort = tcp;
        }

        /// <summary>
        /// Calling this from OnActivePeerChanged would change the list during the foreach in
        /// ActivePeersChanged, which throws.
        /// </summary>
        internal void HookObserver(IActivePeerObserver observer)
        {
            lock (observers)
            {
                this.observers.Add(observer);
            }
        }

        /// <summary>
        /// 用户发生变动了
        /// </summary>
        private void ActivePeersChanged()
        {
            // Callbacks run on the caller's thread while the observers lock is held, so a slow
            // observer delays AddPeerInfo and RemovePeerInfo.
            lock (observers)
            {
                foreach (IActivePeerObserver observer in observers)
                {
                    observer.OnActivePeerChanged();
                }
            }
        }

        /// <summary>
        /// 初始化局域网
        /// </summary>
        private void InitializeLocalPeers()
        {
            // Resolves this host's own name; only addresses accepted by GT.IsLanIP are queued,
            // each followed by what GT.GetBroadcastIPs returns for it.
            IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress addr in addrs)
            {
                string strAddr = addr.ToString();
                if (GT.IsLanIP(strAddr))
                {
                    localIPs.Add(strAddr);
                    localIPs.AddRange(GT.GetBroadcastIPs(strAddr));
                }
            }
        }

        /// <summary>
        /// 向局域网中发送发现自己的消息
        /// </summary>
        private void DiscoverLocalPeers()
        {
            if (localIPs.Count > 0)
            {
                // The first queued address is taken and removed, so each is probed once, on the
                // default UDP port, with a swap listing no peers.
                string ip = localIPs[0];
                localIPs.RemoveAt(0);
                DirectSend(ip, Constants.DEFAULT_UDP_PORT, PeersHelper.CreateSwapMessage());
            }
        }
    }
}
