/*
 * Message on the ActivePeerManager channel for exchanging peer lists. The constructor fixes its ID
 * and channel, and the fields carry the sender's identity and ports, a hop count and the swapped
 * peers as one string.
 */
using System;
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.ActivePeers
{
    /// <summary>
    /// 在线用户交换
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MSwap : Message
    {
        /// <summary>
        /// 最大转发次数
        /// </summary>
        public byte Hops;

        /// <summary>
        /// 对等用户的参数
        /// </summary>
        public string PeerID;
        public string PeerName;
        public string CustomName;
        public int UDPPort;
        public int TCPPort;

        /// <summary>
        /// 交换的对等用户信息
        /// </summary>
        public string PeersInformation;

        public MSwap()
        {
            this.ID = MessageID.PI_PEER_SWAP;
            this.Channel = Channel.ActivePeerManager;
        }
    }
}
