/*
 * Builds and owns the whole networking core. It reads the settings once, optionally maps ports via
 * UPnP, creates the gate and its UDP bridge, then creates the share, transfer, user-agent and
 * active-peer processors and registers them with the gate. Next it starts the peer scheduler, and
 * only then lets message processors start. Dispose first stops every component, then disposes
 * them, each processor in its own try block so that one failure does not skip the rest.
 */
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.Connections;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Dalrarel.renbeRo.Core.UserAgent;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Dalrarel.renbeRo.Core
{
    interface RenbeRoObserver
    {
        /// <summary>
        /// Receives the current peer list when peer statistics change.
        /// </summary>
        void OnPeerStatChanged(List<Peer> peers);
    }

    class Xare : IDisposable
    {
        Scheduler scheduler;
        Gate gate;
        SharePublisher share;

        TransferService transferService;
        Agent userAgent;
        ActivePeerService activePeerManager;
        MagicUdpBridge magicUdpBridge;
        UpnpNAT nat;
        renbeRoMonitor monitor = new renbeRoMonitor();


        internal Xare()
        {
            string shareFolder, downloadFolder;
            int udpPort, tcpPort;
            bool enableUPNP;
            int recvBufMB, sendBufMB;
            // Settings are copied into locals so the config object can be disposed before the
            // components are built. The static Task.DownloadFolder is set before TransferService
            // loads any task.
            using (renbeRoConfig config = new renbeRoConfig())
            {
                shareFolder = config.ShareFolder;
                downloadFolder = config.DownloadFolder;
                udpPort = config.UDPPort;
                tcpPort = config.TCPPort;
                recvBufMB = config.ReciveBufferMBytes;
                sendBufMB = config.SendBufferMBytes;
                config.StartCount++;
                Task.DownloadFolder = config.DownloadFolder;
                enableUPNP = config.EnableUPNP;
            }

            if (enableUPNP)
            {
                // Port mapping is requested before the gate and bridge start listening on those
                // ports.
                nat = new UpnpNAT(udpPort, tcpPort);
                nat.MappingAll();
            }

            gate = new Gate();
            magicUdpBridge = new MagicUdpBridge(gate);
            // The bridge is hooked into the gate before ApplyNewPorts starts it on the UDP port.
            gate.HookDirectPort(magicUdpBridge);
            ApplyNewPorts(udpPort, tcpPort);
            // Stays empty if the lookup fails. Otherwise it holds the last IPv4 address of the
            // host, which, unlike in UpnpNAT, need not be a LAN address.
            IPAddress = string.Empty;
            try
            {
                System.Net.IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());
                foreach(System.Net.IPAddress addr in addrs)
                {
                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        IPAddress = addr.ToString();
                    }
                }
            }
            catch { }
            share = new SharePublisher(shareFolder, downloadFolder, gate);
            transferService = new TransferService(gate, recvBufMB, sendBufMB);
            userAgent = new Agent(gate);
            activePeerManager = new ActivePeerService(gate);
            gate.AddMessageProcessor(share);
            gate.AddMessageProcessor(transferService);
            gate.AddMessageProcessor(userAgent);
            gate.AddMessageProcessor(activePeerManager);

            scheduler = new Scheduler(activePeerManager);
            scheduler.Start();

            // Set last, so processing begins only after all four processors are registered and the
            // scheduler is running.
            MessageProcessor.StartMessageProcessors = true;
        }

        /// <summary>
        /// Only the UDP port restarts anything. The TCP port is just stored.
        /// </summary>
        internal void ApplyNewPorts(int udp, int tcp)
        {
            UDPPort = udp;
            TCPPort = tcp;
            magicUdpBridge.Start(UDPPort);
        }

        internal int UDPPort
        {
            get;
            private set;
        }

        internal int TCPPort
        {
            get;
            private set;
        }

        internal string IPAddress
        {
            get;
            private set;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Everything is stopped before anything is disposed, so no component is still working
            // while another is being torn down.
            share.Stop();
            transferService.Stop();
            userAgent.Stop();
            activePeerManager.Stop();
            magicUdpBridge.Stop();
            gate.Dispose();
            scheduler.Dispose();

            try
            {
                share.Dispose();
            }
            catch { }
            try
            {
                transferService.Dispose();
            }
            catch { }
            try
            {
                userAgent.Dispose();
            }
            catch { }
            try
            {
                activePeerManager.Dispose();
            }
            catch { }

            magicUdpBridge.Dispose();
            monitor.Dispose();
            if (nat != null)
            {
                // Null when UPnP was disabled. Otherwise the recorded port mappings are removed
                // last.
                nat.Dispose();
            }
        }
        #endregion
    }
}
