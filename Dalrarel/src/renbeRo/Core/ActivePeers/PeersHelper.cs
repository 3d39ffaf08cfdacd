/*
 * Builds and parses the MSwap messages that ActivePeerService exchanges. Every swap carries this
 * instance's identity, read from ActivePeerService.TheActivePeerService, plus a text list of
 * peers. The list starts with a version tag and holds one '?'-prefixed, '&'-separated record per
 * peer; EncodePeerInfos writes it and DecodePeerInfo reads it back. EncodeIPPort and DecodeIPPort
 * handle an "ip:udp,tcp" string on their own.
 */
using System;
using System.Collections.Generic;
using Dalrarel.Tools;

namespace Dalrarel.renbeRo.Core.ActivePeers
{
    class PeersHelper
    {
        /// <summary>
        /// Hop count stamped on every new swap; ActivePeerService replies only to swaps with Hops
        /// above 0.
        /// </summary>
        const byte DEFAULT_HOPS = 5;
        internal static MSwap CreateSwapMessage()
        {
            return CreateSwapMessage(new List<PeerInfo>());
        }

        internal static MSwap CreateSwapMessage(List<Peer> peerInfos)
        {
            List<PeerInfo> pis = new List<PeerInfo>();
            foreach (Peer p in peerInfos)
            {
                pis.Add(p);
            }

            return CreateSwapMessage(pis);
        }

        /// <summary>
        /// Needs ActivePeerService to be constructed, since it reads the static instance.
        /// </summary>
        internal static MSwap CreateSwapMessage(List<PeerInfo> peerInfos)
        {
            MPeer me = ActivePeerService.TheActivePeerService.MyPeerInfo;
            return new MSwap()
            {
                Hops = DEFAULT_HOPS,
                PeerID = me.InstanceID,
                PeerName = me.PeerName,
                CustomName = me.CustomName,
                UDPPort = me.ServicePort,
                TCPPort = me.ExtServicePort,
                PeersInformation = EncodePeerInfos(peerInfos, 800),
            };
        }

        internal static string EncodeIPPort(string ip, int udp, int tcp)
        {
            if (ip == null) { ip = string.Empty; }
            return string.Format("{0}:{1},{2}", ip, udp, tcp);
        }

        internal static void DecodeIPPort(string ipport, out string ip, out int udpPort, out int tcpPort)
        {
            ip = string.Empty;
            udpPort = tcpPort = 0;

            if (string.IsNullOrEmpty(ipport))
            {
                return;
            }

            // The last colon splits IP from ports, so colons inside the address part stay in ip;
            // with no colon every output stays empty or 0.
            int col = ipport.LastIndexOf(":");
            if (col < 0)
            {
                return;
            }

            ip = ipport.Substring(0, col).Trim();
            ipport = ipport.Substring(col + 1, ipport.Length - col - 1);
            // Each port text goes to GT.StringToIntDef with default 0; a missing TCP part leaves
            // tcpPort 0.
            string[] ports = ipport.Split(new char[] { ',' });
            if (ports != null && ports.Length > 0)
            {
                udpPort = GT.StringToIntDef(ports[0], 0);
                if (ports.Length > 1)
                {
                    tcpPort = GT.StringToIntDef(ports[1], 0);
                }
            }
        }

        /// <summary>
        /// 编码交换得到Peerinfo
        /// </summary>
        /// <param name="pis"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private static string EncodePeerInfos(List<PeerInfo> pis, int maxLength)
        {
            // Output reads V1?id&name&custom&ip&6200&6201 repeated per peer. PeerID and ports skip
            // ParamEncoder, so a PeerID must not contain '?' or '&'.
            string result = "V1";
            foreach (PeerInfo pi in pis)
            {
                string encs = string.Format("?{0}&{1}&{2}&{3}&{4}&{5}",
                    pi.PeerID, ParamEncoder.Encode(pi.PeerName), ParamEncoder.Encode(pi.CustomName),
                    ParamEncoder.Encode(pi.IP),
                    pi.UDPPort, pi.TCPPort);
                // Stops at the first record that would pass maxLength, so later, shorter records
                // are not tried.
                if ((result.Length + encs.Length) > maxLength)
                {
                    break;
                }
                result += encs;
            }

            return result;
        }

        /// <summary>
        /// 将编码解密
        /// </summary>
        /// <param name="peerInfos"></param>
        /// <returns></returns>
        internal static List<PeerInfo> DecodePeerInfo(string peerInfos)
        {
            List<PeerInfo> results = new List<PeerInfo>();

            if (!string.IsNullOrEmpty(peerInfos))
            {
                // Empty pieces are dropped, so the header is element 0; fewer than two pieces
                // means there are no peer records.
                string[] encodedPeers = peerInfos.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries);
                if (encodedPeers == null || encodedPeers.Length < 2)
                {
                    return results;
                }

                int VER = 0;
                if (encodedPeers[0] == "V1")
                {
                    VER = 1;
                }
                else if (encodedPeers[0] == "V2")
                {
                    // V2 is accepted as a header, but records are parsed only under V1, so a V2
                    // list yields an empty result.
                    VER = 2;
                }
                else
                {
                    return results;
                }

                // The header is visited too; it splits into one field and fails the six-field
                // check, as malformed records do.
                foreach (string encodedPI in encodedPeers)
                {
                    if (VER == 1)
                    {
                        string[] s = encodedPI.Split(new char[] { '&' });
                        if (s != null && s.Length >= 6)
                        {
                            PeerInfo pi = new PeerInfo(s[0])
                            {
                                PeerName = ParamEncoder.Decode(s[1]),
                                CustomName = ParamEncoder.Decode(s[2]),
                                IP = ParamEncoder.Decode(s[3]),
                                UDPPort = GT.StringToIntDef(s[4], 0),
                                TCPPort = GT.StringToIntDef(s[5], 0),
                            };
                            results.Add(pi);
                        }

                    }

                }
            }

            return results;
        }
    }
}
