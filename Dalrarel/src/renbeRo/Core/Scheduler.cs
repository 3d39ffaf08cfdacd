/*
 * Runs a background thread that keeps up the active peer set held by the ActivePeerService it is
 * given. After a random start delay, it wakes about once a second and passes the current tick in
 * seconds to CheckPeers. Each tick can clean old peers and fetch peers at once when very few are
 * left. At most every 30 seconds it also swaps peers and asks for more when the count is below
 * 100.
 */
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.Tools;
using System;
using System.Threading;


namespace Dalrarel.renbeRo.Core
{
    class Scheduler : GeneralThread
    {
        const int GET_PEER_INTERVAL_SEC = 30;
        const int minPeers = 100;
        const int maxPeers = 1000;

        ActivePeerService activePeerService;
        int checkPeerSecond = 0;

        internal Scheduler(ActivePeerService peerService)
        {
            activePeerService = peerService;
        }

        protected override void OnBeforeThreadStart(ref bool runAsBackgroundThread)
        {
            runAsBackgroundThread = true;
        }

        protected override void OnThreadRunning()
        {
            // Waits a random 0 to 10 seconds before the first check.
            Thread.Sleep(new Random().Next(10000));
            while (threadRunning)
            {
                //每秒检查一次
                Thread.Sleep(1000);
                CheckPeers(GT.TickCountInSecond);
            }
        }

        private void CheckPeers(int tickInSec)
        {
            // The count is read once, so every test below uses the count from before any cleaning
            // or swapping in this same tick.
            int peersCount = activePeerService.PeersCount;
            //每两分钟清理一次老连接
            if (tickInSec % 120 == 0)
            {
                activePeerService.CleanOldPeers(tickInSec);
            }

            //节点少于10个时马上向服务器获取同伴节点，防止断网
            if (peersCount < 10)
            {
                activePeerService.CallPeerExchangeService(tickInSec);
            }

            //如过还没到每半分钟检查一次的时间，直接返回
            if (tickInSec < checkPeerSecond)
            {
                return;
            }
            // The next full check is allowed 30 seconds after this tick, so the swap and top-up
            // below run at most that often.
            checkPeerSecond = tickInSec + GET_PEER_INTERVAL_SEC;

            // At 1000 or more peers no swap or request is made, though cleaning and the under-10
            // request above still run.
            if (peersCount < maxPeers)
            {
                //保持活跃节点顺序
                if (!activePeerService.OnlineSwap(tickInSec))
                {
                    // The offline swap is tried only when the online swap returns false.
                    activePeerService.OfflineSwap(tickInSec);
                }
                //如果活跃节点仍然不足，向服务器发送获取请求
                if (peersCount < minPeers)
                {
                    activePeerService.CallPeerExchangeService(tickInSec);
                }
            }
        }
    }
}
