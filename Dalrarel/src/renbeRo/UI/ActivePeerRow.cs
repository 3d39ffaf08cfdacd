using System.ComponentModel;
using Dalrarel.renbeRo.Core;

namespace Dalrarel.renbeRo.UI
{
    /// <summary>
    /// 在线用户列表中的一行（绑定到DataGridView，列由公开属性生成）
    /// </summary>
    class ActivePeerRow
    {
        internal ActivePeerRow(int number, PeerInfo peer)
        {
            Number = number;
            Peer = peer;
        }

        /// <summary>
        /// 对应的用户信息
        /// </summary>
        internal PeerInfo Peer { get; private set; }

        [DisplayName("序号")]
        public int Number { get; private set; }

        [DisplayName("用户名")]
        public string PeerName
        {
            get { return Peer.PeerName; }
        }

        [DisplayName("自定义名称")]
        public string CustomName
        {
            get { return Peer.CustomName; }
        }

        [DisplayName("IP地址")]
        public string IP
        {
            get { return Peer.IP; }
        }

        [DisplayName("UDP端口")]
        public int UDPPort
        {
            get { return Peer.UDPPort; }
        }

        [DisplayName("TCP端口")]
        public int TCPPort
        {
            get { return Peer.TCPPort; }
        }
    }
}
