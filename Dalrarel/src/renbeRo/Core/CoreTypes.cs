/*
 * Shared core declarations: message channels, message IDs grouped by hundreds, combinable
 * connection types and connect purposes, the direct-send and gateway interfaces, and Peer, which
 * ties a PeerInfo to its connection.
 */
using System;
using System.Collections.Generic;

namespace Dalrarel.renbeRo.Core
{
    /// <summary>
    /// 消息的通道，每个通道对应一个消息处理器
    /// </summary>
    enum Channel
    {
        System,
        ActivePeerManager,
        SharePublisher,
        DataTransfer,
        UserAgent,
    }

    /// <summary>
    /// 消息的编号
    /// </summary>
    enum MessageID
    {
        SYS_Clock = 1,
        SYS_Initialize,

        /// <summary>
        /// Each group's IDs start at its own hundred: 100 for peer swap, 200 for share publishing
        /// and 300 for data transfer, so the hundreds digit shows the group.
        /// </summary>
        PI_PEER_SWAP = 100,

        SP_GET_PUBLISH = 200,
        SP_SEARCH_PUBLISH,
        SP_PUBLISH,

        DT_PARTNER = 300,
        DT_CHECK_PIECE,
        DT_PIECE_STATUS,
        DT_REQUEST_SNIPPET,
        DT_SNIPPET,
        DT_UNLOAD_PIECE,
    }

    /// <summary>
    /// 连接的类型(可以组合)
    /// </summary>
    [Flags]
    enum ConnectionType
    {
        /// <summary>
        /// The values are powers of two, so types combine with |: 1 | 2 = 3 means both UDP and TCP.
        /// </summary>
        MagicUdpConnection = 1,
        TCPConnection = 2,
        BlueToothConnection = 4,
    }

    /// <summary>
    /// 建立连接的目的
    /// </summary>
    enum ConnectPurpose
    {
        ActivePeers,
        SharePublish,
        Task,
    }

    /// <summary>
    /// 直连(不经过连接握手)的发送端口
    /// </summary>
    interface IDirectPort
    {
        void DirectSend(string ip, int port, byte[] data);
    }

    /// <summary>
    /// 会话连接管理的接口，消息处理器和连接通过它收发
    /// </summary>
    interface RenbeRoGate
    {
        Connection ConnectTo(ConnectionType connectionType, string ipHost, int port);
        void ConnectionEstablished(Connection connection);
        void ConnectionClosed(Connection connection);
        void DataReceived(Connection connection, byte[] data);
        void DirectSend(string ip, int port, byte[] data);
        void DirectReceive(Connection connection, byte[] data);
        List<Connection> GetEstablishedConnections();
        List<PeerInfo> GetMostActivePeers(int activeSeconds);
    }

    /// <summary>
    /// 一条连接另一端的节点
    /// </summary>
    internal class Peer : PeerInfo
    {
        /// <summary>
        /// A Peer keeps the connection it was built with, since the Connection setter is private.
        /// </summary>
        internal Peer(Connection connection)
            : base(string.Empty)
        {
            Connection = connection;
        }

        /// <summary>
        /// 到这个节点的连接
        /// </summary>
        internal Connection Connection { get; private set; }
    }
}
