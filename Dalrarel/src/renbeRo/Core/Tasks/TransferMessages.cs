using System;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.Tasks
{
    /// <summary>
    /// 寻找同一文件的传输伙伴，带上已知的伙伴
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MPartner : Message
    {
        public MPartner()
        {
            ID = MessageID.DT_PARTNER;
            Channel = Channel.DataTransfer;
        }

        internal MPartner(string fileHash, MSwap swap)
            : this()
        {
            FileHash = fileHash;
            Hops = swap.Hops;
            PeerID = swap.PeerID;
            UDPPort = swap.UDPPort;
            TCPPort = swap.TCPPort;
            PeersInformation = swap.PeersInformation;
        }

        public string FileHash;
        public byte Hops;
        public string PeerID;
        public int UDPPort;
        public int TCPPort;
        /// <summary>
        /// PeersHelper编码的伙伴信息
        /// </summary>
        public string PeersInformation;
    }

    /// <summary>
    /// 询问对方有没有这些数据块，PieceHashs以","或";"分隔
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MCheckPiece : Message
    {
        public MCheckPiece()
        {
            ID = MessageID.DT_CHECK_PIECE;
            Channel = Channel.DataTransfer;
        }

        public string PieceHashs;
        public int TaskID;
    }

    /// <summary>
    /// 数据块的状态(回答MCheckPiece)
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MPieceStatus : Message
    {
        public MPieceStatus()
        {
            ID = MessageID.DT_PIECE_STATUS;
            Channel = Channel.DataTransfer;
        }

        public string PieceHash;
        public PieceStatus Status;
        public int TaskID;
    }

    /// <summary>
    /// 请求数据块中的一段
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MRequestSnippet : Message
    {
        public MRequestSnippet()
        {
            ID = MessageID.DT_REQUEST_SNIPPET;
            Channel = Channel.DataTransfer;
        }

        public string PieceHash;
        public int PieceID;
        public int TaskID;
        public int Start;
        public int Length;
    }

    /// <summary>
    /// 数据块中的一段数据
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MSnippet : Message
    {
        public MSnippet()
        {
            ID = MessageID.DT_SNIPPET;
            Channel = Channel.DataTransfer;
        }

        public string PieceHash;
        public int PieceID;
        public int TaskID;
        public int Start;
        public byte[] Data;
    }

    /// <summary>
    /// 对方不再需要这个数据块，上传缓冲区可以释放它
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MUnloadPiece : Message
    {
        public MUnloadPiece()
        {
            ID = MessageID.DT_UNLOAD_PIECE;
            Channel = Channel.DataTransfer;
        }

        public string PieceHash;
    }
}
