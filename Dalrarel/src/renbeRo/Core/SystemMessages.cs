using System;
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.SystemMessages
{
    /// <summary>
    /// 时钟消息，消息处理器每秒给自己一个
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MClock : Message
    {
        public MClock()
        {
            ID = MessageID.SYS_Clock;
            Channel = Channel.System;
        }

        /// <summary>
        /// GT.TickCountInSecond
        /// </summary>
        public int TickSecond;
    }

    /// <summary>
    /// 连接建立后的第一个消息：协议版本和节点信息
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MInitialize : Message
    {
        public MInitialize()
        {
            ID = MessageID.SYS_Initialize;
            Channel = Channel.System;
        }

        public string PeerID;
        public int UDPPort;
        public int TCPPort;
        public string ApplicationVersion;
        public int ProtocolVersion;
        public int CompatiblePV;
    }
}
