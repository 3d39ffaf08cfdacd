/*
 * Holds one UDP message: an optional byte payload plus type, ID, addressing, peer and extra
 * integer fields that callers fill in. Constructors that take a payload set the ID to 0 and leave
 * MessageType at the enum's default value. The others set the ID and type and leave the payload
 * null.
 */
using System.Net;

namespace Dalrarel.Tools.MagicUDP {
    class UdpMessage {
        byte[] messageLoad = null;

        internal UdpMessage()
            : this(0, MessageType.DataPure) {
        }

        internal UdpMessage(int messageID)
            : this(messageID, MessageType.DataPure) {
        }

        internal UdpMessage(int messageID, MessageType mType) {
            this.MessageID = messageID;
            this.MessageType = mType;
        }

        internal UdpMessage(byte[] load)
            : this(load, null) {
        }

        internal UdpMessage(byte[] load, IPEndPoint toPoint) {
            this.PutLoad(load);
            this.MessageID = 0;
            this.ToPoint = toPoint;
        }

        /// <summary>
        /// Stores the caller's array reference, so later changes to that array show up in the
        /// message.
        /// </summary>
        internal void PutLoad(byte[] load) {
            this.messageLoad = load;
        }

        internal byte[] GetLoad() {
            return this.messageLoad;
        }

        /// <summary>
        /// Gives 0 when no payload has been set, so callers need no null check.
        /// </summary>
        internal int LoadLength {
            get {
                if (this.messageLoad != null)
                    return this.messageLoad.Length;
                else
                    return 0;
            }
        }

        internal MessageType MessageType { get; set; }
        internal IPEndPoint FromPoint { get; set; }
        internal IPEndPoint ToPoint { get; set; }
        internal string PeerID { get; set; }
        internal int MessageID { get; set; }
        internal int Master { get; set; }
        internal int Extend { get; set; }
    }
}
