/*
 * A class with an empty constructor and an empty static ConnectTo method.
 */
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
