/*
 * Adds and removes router port mappings through the UPnP NAT COM objects, fetching the router's
 * static mapping collection afresh on every call. The collection is null when no UPnP router
 * answers, and both methods then do nothing.
 */
using NATUPNPLib;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 通过路由器的UPnP NAT添加和删除端口映射
    /// </summary>
    internal static class UpnpNATHelper
    {
        private static IStaticPortMappingCollection GetMappings()
        {
            UPnPNAT nat = new UPnPNATClass();
            return nat.StaticPortMappingCollection;
        }

        /// <summary>
        /// 添加映射，返回填好外网地址的映射；没有UPnP路由器时返回null
        /// </summary>
        internal static NATMapping AddMapping(NATMapping mapping)
        {
            IStaticPortMappingCollection mappings = GetMappings();
            if (mappings == null)
            {
                return null;
            }
            IStaticPortMapping added = mappings.Add(mapping.ExternalPort, mapping.Protocol, mapping.InternalPort,
                mapping.InternalIP, true, mapping.Description);
            if (added == null)
            {
                return null;
            }
            // Returns the same object that was passed in, now holding the router's external
            // address.
            mapping.ExternalIP = added.ExternalIPAddress;
            return mapping;
        }

        internal static void RemoveMapping(NATMapping mapping)
        {
            IStaticPortMappingCollection mappings = GetMappings();
            if (mappings != null)
            {
                mappings.Remove(mapping.ExternalPort, mapping.Protocol);
            }
        }
    }
}
