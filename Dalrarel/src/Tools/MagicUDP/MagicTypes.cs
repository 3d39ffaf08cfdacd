namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// 数据块的头，按字节紧凑排列后放在每个UDP数据报的开头
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ChunkHead
    {
        internal UInt16 SIGNATURE;
        internal byte Version;
        internal byte Command;
        internal int MessageID;
        internal int Master;
        internal int Extend;
        /// <summary>
        /// 分块大小(KB)
        /// </summary>
        internal byte MtuKB;
        /// <summary>
        /// PrepareMessage: 分块数；MessagePart: 本块序号
        /// </summary>
        internal UInt16 Chunk;
        /// <summary>
        /// PrepareMessage: 消息总长度；其他: 本块数据长度
        /// </summary>
        internal int Length;
    }

    /// <summary>
    /// 数据块的命令
    /// </summary>
    internal enum ChunkCommand : byte
    {
        QuickMessage = 1,
        ShortMessage,
        PrepareMessage,
        MessagePart,
        Echo,
        Error,
        RequestPeerID,
        PeerID,
        RequestIPPort,
        IPPort,
        RequestMessage,
        MessageReceived,
        PMTUDiscover,
        PMTUResponse,
        PMTUSync,
        PMTUAccept,
    }

    /// <summary>
    /// 消息的类型
    /// </summary>
    internal enum MessageType
    {
        DataPure,
    }

    /// <summary>
    /// 发送数据块的接口
    /// </summary>
    internal interface IChunkSender
    {
        /// <summary>
        /// 排队发送，返回队列中的块数
        /// </summary>
        int SendChunk(Chunk chunk);
    }

    /// <summary>
    /// 收到一个完整的消息
    /// </summary>
    internal delegate void ReceiveMessageEvent(MagicUDP sender, UdpMessage message);
}
