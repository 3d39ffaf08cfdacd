/*
 * A one-shot connection for a MagicUDP sender: it keeps the source IP and port and writes back
 * through the bridge.
 */
using System;

namespace Dalrarel.renbeRo.Core.Connections
{
    class MagicUdpConnection : Connection
    {
        internal MagicUdpConnection(MagicUdpBridge bridge, string ip, int port)
            : base(ConnectionType.MagicUdpConnection)
        {
            this.bridge = bridge;
            RemoteIP = ip;
            RemotePort = port;
            IsConnected = true;
        }

        MagicUdpBridge bridge;

        internal bool IsConnected { get; private set; }

        internal override void Write(byte[] data, int start, int length)
        {
            // Invalid ranges are dropped silently. For data of length 10, start 2 with length 5
            // passes and bytes 2 to 6 are copied; start 8 with length 5 fails since 13 > 10.
            if (data == null || start < 0 || length < 1 || (start + length) > data.Length)
            {
                return;
            }

            byte[] realdata = new byte[length];
            Array.Copy(data, start, realdata, 0, length);

            bridge.DirectSend(RemoteIP, RemotePort, realdata);
        }

        internal override void Disconnect()
        {
        }
    }
}
