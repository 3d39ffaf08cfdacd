/*
 * A Connection of type TCPConnection with an empty remote address and port 0; its Write and
 * Disconnect do nothing.
 */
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
