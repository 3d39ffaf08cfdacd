using System.Net.Sockets;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.SystemMessages;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.Connections
{
    class TCPConnection : Connection
    {
        internal TCPConnection()
            : base(ConnectionType.TCPConnection)
        {
            RemoteIP = string.Empty;
            RemotePort = 0;
        }

        internal override void Write(byte[] data, int start, int length)
        {
        }

        internal override void Disconnect()
        {
        }

    }
}
