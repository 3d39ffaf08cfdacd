/*
 * Handles traffic with one remote endpoint. SendMessage gives each outgoing message the next ID
 * and pushes its datagrams to the IChunkSender. A payload up to PMTUSizeKB kilobytes goes as a
 * single QuickMessage, and a larger one goes as a header-only PrepareMessage followed by
 * MessagePart pieces. ProcessReceivedChunk validates incoming datagrams and returns quick messages
 * directly. For larger messages it creates a MessageBuilder on PrepareMessage and feeds it parts
 * until the message is rebuilt. Sending and receiving each keep their own ChunkHead and unmanaged
 * buffer, and Dispose frees both buffers.
 */
namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class Peer : IDisposable
    {
        private string localPeerID;
        /// <summary>
        /// The outgoing header, changed field by field for each chunk. SendMessage does this under
        /// headLock.
        /// </summary>
        private ChunkHead head;
        /// <summary>
        /// Unmanaged scratch space of HEAD_LENGTH bytes used to marshal head.
        /// </summary>
        private IntPtr pHead;

        private int messageID;
        private IChunkSender chunkSender;
        private ChunkHead recvHead;
        private IntPtr pRecvHead;

        private object headLock = new object();
        /// <summary>
        /// Piece size in kilobytes: 8 means 8192-byte pieces. It is also sent as MtuKB so the
        /// receiver lays out its slots the same way.
        /// </summary>
        private byte PMTUSizeKB = 8;
        /// <summary>
        /// The largest total a PrepareMessage may announce and still get a builder allocated: 16
        /// MB.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 16 * 1024 * 1024;
        /// <summary>
        /// When this many messages are being reassembled, all of them are dropped before a new one
        /// starts.
        /// </summary>
        private const int MAX_MESSAGE_BUILDERS = 16;

        private List<UdpMessage> sendingMessages = new List<UdpMessage>();
        private Dictionary<int, MessageBuilder> msgBuilders = new Dictionary<int, MessageBuilder>();

        internal Peer(string localPeerID, IPEndPoint endPoint, IChunkSender cSender)
        {
            this.localPeerID = localPeerID;
            pHead = Marshal.AllocHGlobal(Chunk.HEAD_LENGTH);
            pRecvHead = Marshal.AllocHGlobal(Chunk.HEAD_LENGTH);

            head = Chunk.CreateHead();

            RemotePoint = endPoint;

            chunkSender = cSender;
            LastActiveTime = System.Environment.TickCount;
        }

        internal int SendMessage(UdpMessage message)
        {
            // IDs start at 1 per peer, and the atomic increment keeps concurrent senders from
            // sharing an ID.
            message.MessageID = System.Threading.Interlocked.Increment(ref messageID);
            lock (headLock)
            {
                byte[] datum = message.GetLoad();
                head.MessageID = message.MessageID;
                head.Master = message.Master;
                head.Extend = message.Extend;
                int mtuSize = PMTUSizeKB * 1024;
                if ((datum != null) && (datum.Length > 0))
                {
                    int supperSize = datum.Length;
                    // A payload of exactly 8192 bytes still goes as one QuickMessage.
                    if (supperSize <= mtuSize)
                    {
                        head.Command = (byte)ChunkCommand.QuickMessage;
                        chunkSender.SendChunk(CreateChunk(datum));
                    }
                    else
                    {
                        // For 20000 bytes, the PrepareMessage header carries Chunk = 3 and Length
                        // = 20000. Parts then follow at offsets 0, 8192 and 16384, with indexes 0,
                        // 1, 2 and lengths 8192, 8192, 3616.
                        head.Command = (byte)ChunkCommand.PrepareMessage;
                        head.MtuKB = PMTUSizeKB;
                        head.Chunk = (UInt16)((supperSize + mtuSize - 1) / mtuSize);
                        head.Length = supperSize;
                        // The Prepare chunk is queued before the parts so the receiver has a
                        // builder ready when the parts arrive.
                        chunkSender.SendChunk(CreateChunk());
                        head.Command = (byte)ChunkCommand.MessagePart;
                        for (int i = 0; i < datum.Length; i += mtuSize)
                        {
                            Chunk chunk = CreateChunk(datum, i, mtuSize);
                            if (chunk != null)
                                chunkSender.SendChunk(chunk);
                        }
                    }
                }
                else
                {
                    // An empty or null payload becomes a header-only QuickMessage, which the
                    // receiver turns into a message without load.
                    head.Command = (byte)ChunkCommand.QuickMessage;
                    chunkSender.SendChunk(CreateChunk());
                }
            }
            return message.MessageID;
        }


        private void HoldSendingMessage(UdpMessage msg)
        {
            lock (sendingMessages)
                sendingMessages.Add(msg);
        }

        internal Chunk Depart(UdpMessage message, int start, int mtuSize)
        {
            return CreateChunk(message.GetLoad(), start, mtuSize);
        }

        private Chunk CreateChunk(byte[] msgData, int dataStart, int dataLen)
        {
            if (msgData == null)
                return null;

            int msgLen = msgData.Length;
            if (msgLen < dataStart)
                return null;

            // The last piece is trimmed: with 20000 bytes, start 16384 and length 8192, partLen is
            // 3616. A start equal to the data length gives an empty piece.
            int partLen = (dataStart + dataLen > msgLen) ? msgLen - dataStart : dataLen;
            byte[] content = new byte[partLen + Chunk.HEAD_LENGTH];

            head.Command = (byte)ChunkCommand.MessagePart;
            // The slot index is the offset divided by the piece size. It matches the receiver's
            // slot layout only when dataStart is a multiple of dataLen.
            head.Chunk = (UInt16)(dataStart / dataLen);
            head.Length = partLen;
            MessageBuilder.HeadToBytes(head, pHead, content);
            Array.Copy(msgData, dataStart, content, Chunk.HEAD_LENGTH, partLen);
            return new Chunk(content, RemotePoint);
        }

        private Chunk CreateChunk(byte[] data)
        {
            // Writes the header followed by the whole payload, with head.Length set to the payload
            // length. The other header fields stay as the caller set them.
            int totalLen = Chunk.HEAD_LENGTH + ((data == null) ? 0 : data.Length);
            byte[] content = new byte[totalLen];
            head.Length = totalLen - Chunk.HEAD_LENGTH;
            MessageBuilder.HeadToBytes(head, pHead, content);
            if (data != null)
                Array.Copy(data, 0, content, Chunk.HEAD_LENGTH, data.Length);
            return new Chunk(content, RemotePoint);
        }

        /// <summary>
        /// Empty text gives a header-only chunk, and other text is sent as UTF-16 little-endian
        /// bytes.
        /// </summary>
        private Chunk CreateChunk(string text)
        {
            if (string.IsNullOrEmpty(text))
                return CreateChunk();
            return CreateChunk(Encoding.Unicode.GetBytes(text));
        }

        private Chunk CreateChunk()
        {
            byte[] content = new byte[Chunk.HEAD_LENGTH];
            MessageBuilder.HeadToBytes(head, pHead, content);
            return new Chunk(content, RemotePoint);
        }

        internal bool CheckReceiving()
        {
            return false;
        }

        internal void UpdateLocalPeerID(string pid)
        {
            localPeerID = pid;
        }

        internal string PeerID { get; private set; }

        internal IPEndPoint RemotePoint { get; private set; }

        internal int LastActiveTime { get; private set; }

        internal UdpMessage ProcessReceivedChunk(byte[] chunk, int chunkLength)
        {
            // A datagram shorter than a header, or with the wrong signature or version, is dropped
            // without refreshing LastActiveTime.
            if (chunk == null || chunkLength < Chunk.HEAD_LENGTH)
                return null;

            MessageBuilder.HeadFromBytes(chunk, pRecvHead, ref recvHead);
            if (recvHead.SIGNATURE != Chunk.CHUNK_SIGNATURE)
                return null;
            if (recvHead.Version != Chunk.CHUNK_VERSION)
                return null;
            UdpMessage retMessage = null;
            // For quick messages, the payload size comes from the datagram length, not from
            // head.Length.
            int contentLength = chunkLength - Chunk.HEAD_LENGTH;
            switch ((ChunkCommand)recvHead.Command)
            {
                case ChunkCommand.ShortMessage:
                case ChunkCommand.QuickMessage:
                    retMessage = new UdpMessage(recvHead.MessageID)
                    {
                        Master = recvHead.Master,
                        Extend = recvHead.Extend,
                        FromPoint = RemotePoint
                    };
                    if (contentLength > 0)
                    {
                        byte[] load = new byte[contentLength];
                        Array.Copy(chunk, Chunk.HEAD_LENGTH, load, 0, contentLength);
                        retMessage.PutLoad(load);
                    }
                    break;
                // Creates the builder for this ID. A repeated PrepareMessage finds the existing
                // builder and changes nothing.
                case ChunkCommand.PrepareMessage:
                    GetMessageBuilder(recvHead.MessageID, recvHead.Length, recvHead.MtuKB);
                    break;
                case ChunkCommand.MessagePart:
                    // A part whose ID has no builder, for example because its PrepareMessage was
                    // lost or cleared, is ignored.
                    MessageBuilder builder = GetMessageBuilder(recvHead.MessageID);
                    if (builder == null)
                        break;
                    // Checked against the received length because chunk may be longer than
                    // chunkLength, and MergeChunk only compares with the array length.
                    if (recvHead.Length < 0 || recvHead.Length > contentLength)
                        break;
                    retMessage = builder.MergeChunk(recvHead, chunk);
                    // The builder is removed once its message is complete, so a late duplicate
                    // part for that ID finds nothing.
                    if (retMessage != null)
                        FreeMessageBuilder(recvHead.MessageID);
                    break;
                // Known control commands are accepted but carry no message. They still refresh
                // LastActiveTime below, unlike unknown commands.
                case ChunkCommand.Echo:
                case ChunkCommand.Error:
                case ChunkCommand.RequestPeerID:
                case ChunkCommand.PeerID:
                case ChunkCommand.RequestIPPort:
                case ChunkCommand.IPPort:
                case ChunkCommand.RequestMessage:
                case ChunkCommand.MessageReceived:
                case ChunkCommand.PMTUDiscover:
                case ChunkCommand.PMTUResponse:
                case ChunkCommand.PMTUSync:
                case ChunkCommand.PMTUAccept:
                    break;
                default:
                    return null;
            }
            // Millisecond tick count of the last accepted datagram from this peer.
            LastActiveTime = System.Environment.TickCount;
            if (retMessage != null)
                retMessage.FromPoint = RemotePoint;
            return retMessage;
        }

        private MessageBuilder GetMessageBuilder(int msgID)
        {
            return GetMessageBuilder(msgID, -1, 0);
        }

        private MessageBuilder GetMessageBuilder(int msgID, int msgSize, byte pmtuKBytes)
        {
            lock (msgBuilders)
            {
                if (msgBuilders.ContainsKey(msgID))
                    return msgBuilders[msgID];
                // A builder is created only for a size between 1 byte and 16 MB with a non-zero
                // MtuKB. A plain lookup passes size -1 and never creates one.
                if (msgSize > 0 && msgSize <= MAX_MESSAGE_SIZE && pmtuKBytes > 0)
                {
                    // Reaching the limit clears every pending builder, so parts of those messages
                    // arriving later are ignored.
                    if (msgBuilders.Count >= MAX_MESSAGE_BUILDERS)
                        msgBuilders.Clear();
                    MessageBuilder builder = new MessageBuilder(pmtuKBytes * 1024, msgSize);
                    msgBuilders.Add(msgID, builder);
                    return builder;
                }
                return null;
            }
        }

        private void FreeMessageBuilder(int msgID)
        {
            lock (msgBuilders)
            {
                if (msgBuilders.ContainsKey(msgID))
                    msgBuilders.Remove(msgID);
            }
        }

        /// <summary>
        /// Frees both unmanaged header buffers, after which the peer must not send or receive.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal(pHead);
            Marshal.FreeHGlobal(pRecvHead);
        }
    }
}
