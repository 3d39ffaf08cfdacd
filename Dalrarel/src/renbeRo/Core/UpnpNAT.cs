/*
 * Asks the router, through UpnpNATHelper, to forward the UDP and TCP ports to this machine's LAN
 * IPv4 address, using the same port number outside and inside. Each mapping that succeeds is
 * recorded so that Dispose can remove exactly those.
 */
using Dalrarel.renbeRo.Tools;
using Dalrarel.Tools;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Dalrarel.renbeRo.Core
{
    class UpnpNAT : IDisposable
    {
        string myLocalIP;
        int udpPort, tcpPort;
        List<NATMapping> mappings = new List<NATMapping>();

        internal UpnpNAT(int udpPort, int tcpPort)
        {
            this.udpPort = udpPort;
            this.tcpPort = tcpPort;
            // The last LAN IPv4 address found wins. If none is found, myLocalIP stays null and
            // MappingAll does nothing.
            IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress ip in ips)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork && GT.IsLanIP(ip.ToString()))
                {
                    myLocalIP = ip.ToString();
                }
            }
        }

        internal void MappingAll()
        {
            if (string.IsNullOrEmpty(myLocalIP))
            {
                return;
            }
            AddMapping("UDP", udpPort, udpPort, "renbeRo-UDP");
            AddMapping("TCP", tcpPort, tcpPort, "renbeRo-TCP");
        }

        private void AddMapping(string protocol, int extPort, int internalPort, string desc)
        {
            try
            {
                NATMapping mapping = new NATMapping(protocol, extPort, myLocalIP, internalPort, desc);
                mapping = UpnpNATHelper.AddMapping(mapping);
                // A null result means no mapping was added, so nothing is recorded. Any exception
                // is ignored, so a missing router only means no forwarding.
                if (mapping != null)
                {
                    RenbeRoLog.Log(Module.System, LogType.Hint, 
                        string.Format("成功添加外网端口映射：{0}:{1} <=> {2}:{3}", mapping.InternalIP, mapping.InternalPort, mapping.ExternalIP, extPort));
                    mappings.Add(mapping);
                }
            }
            catch { }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only recorded mappings are removed, and a failure on one does not stop the rest.
            foreach (NATMapping mapping in mappings)
            {
                try
                {
                    UpnpNATHelper.RemoveMapping(mapping);
                }
                catch { }
            }
        }
        #endregion
    }
}
