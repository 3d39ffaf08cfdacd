/*
 * Abstract base for a link to one remote peer. Subclasses set RemoteIP and RemotePort and
 * implement the ranged Write and Disconnect. Each connection creates its own Peer bound to itself
 * and starts unverified.
 */
using System;

namespace Dalrarel.renbeRo.Core
{
    /// <summary>
    /// 连接的接口
    /// </summary>
    internal abstract class Connection
    {
        /// <summary>
        /// Environment.TickCount milliseconds at creation; the value wraps after about 24.9 days of
        /// uptime.
        /// </summary>
        internal readonly int CreateTimeTick;
        internal Connection(ConnectionType connectionType)
        {
            this.ConnectionType = connectionType;
            this.Peer = new Peer(this);
            this.Verified = false;
            CreateTimeTick = Environment.TickCount;
        }

        internal virtual void Write(byte[] data)
        {
            // Null or empty arrays are ignored; otherwise the whole array goes to the ranged
            // overload.
            if (data == null || data.Length == 0)
            {
                return;
            }
            Write(data, 0, data.Length);
        }

        internal ConnectionType ConnectionType { get; private set; }

        internal Peer Peer { get; private set; }

        public string RemoteIP { get; protected set; }
        public int RemotePort { get; protected set; }

        internal abstract void Write(byte[] data, int start, int length);

        internal abstract void Disconnect();

        internal ConnectPurpose Purpose { get; set; }

        internal object Tag { get; set; }

        /// <summary>
        /// 这条连接是否的transactionID验证过
        /// </summary>
        internal bool Verified { get; set; }

    }
}
