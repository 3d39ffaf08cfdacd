/*
 * Links a MagicUDP socket to the gate. Each received datagram is wrapped in a new
 * MagicUdpConnection for its sender, and its payload is handed to RenbeRoGate.DirectReceive.
 * DirectSend sends raw bytes to an IP and port. Start must run before DirectSend or Dispose, since
 * both use magicUdp without a null check.
 */
using System;
using System.Net;
using Dalrarel.Tools.MagicUDP;

namespace Dalrarel.renbeRo.Core.Connections
{
    /// <summary>
    /// magicUDP管理器
    /// </summary>
    class MagicUdpBridge : IDirectPort, IDisposable
    {
        MagicUDP magicUdp;
        RenbeRoGate ixaregate;

        internal MagicUdpBridge(RenbeRoGate gate)
        {
            this.ixaregate = gate;
        }

        internal void Start(int magicUdpPort)
        {
            // Deactivates any running instance, which is then disposed and replaced, so Start can
            // be called again with another port.
            this.Stop();

            if (magicUdp != null)
            {
                magicUdp.Dispose();
            }
            magicUdp = new MagicUDP();
            magicUdp.Port = magicUdpPort;
            // The handler is attached before Active is set, so no datagram arrives unhandled;
            // exceptions from DirectReceive are swallowed.
            magicUdp.ReceiveMessage += new ReceiveMessageEvent((mUdp, message) =>
            {
                byte[] load = message.GetLoad();
                try
                {
                    MagicUdpConnection con = new MagicUdpConnection(this, message.FromPoint.Address.ToString(), message.FromPoint.Port);
                    ixaregate.DirectReceive(con, load);
                }
                catch { }
            });
            magicUdp.Active = true;
        }

        internal void Stop()
        {
            if (magicUdp == null)
            {
                return;
            }

            magicUdp.Active = false;
        }

        #region IDirectPort Members

        public void DirectSend(string ip, int port, byte[] data)
        {
            // IPAddress.Parse needs a literal address; a host name throws FormatException.
            magicUdp.SendMessage(new UdpMessage(data, new IPEndPoint(IPAddress.Parse(ip), port)));
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            magicUdp.Dispose();
        }

        #endregion
    }
}
