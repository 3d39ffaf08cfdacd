using System.Net.Sockets;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.Connections
{
    class ConnectionFactory
    {
        internal ConnectionFactory()
        {

        }

        /// <summary>
        /// 连接
        /// </summary>
        internal static void ConnectTo()
        {

        }

    }
}
