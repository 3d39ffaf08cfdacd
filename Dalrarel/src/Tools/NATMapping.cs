/*
 * Describes one router port mapping. Every field except ExternalIP is fixed at construction;
 * ExternalIP starts empty and is filled by UpnpNATHelper.AddMapping from the router's answer.
 */
namespace Dalrarel.Tools
{
    /// <summary>
    /// 路由器上的一个端口映射
    /// </summary>
    internal class NATMapping
    {
        internal NATMapping(string protocol, int externalPort, string internalIP, int internalPort, string description)
        {
            Protocol = protocol;
            ExternalPort = externalPort;
            InternalIP = internalIP;
            InternalPort = internalPort;
            Description = description;
            ExternalIP = string.Empty;
        }

        internal string Protocol { get; private set; }
        internal int ExternalPort { get; private set; }
        internal string InternalIP { get; private set; }
        internal int InternalPort { get; private set; }
        internal string Description { get; private set; }
        /// <summary>
        /// 路由器报告的外网地址
        /// </summary>
        internal string ExternalIP { get; set; }
    }
}
