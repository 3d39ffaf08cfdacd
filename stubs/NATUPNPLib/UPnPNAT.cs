// Stand-in for NATUPNPLib (the interop assembly of the router's UPnP NAT COM library, Interop.NATUPNPLib):
// UPnPNATClass, IStaticPortMappingCollection (Add, Remove) and IStaticPortMapping (ExternalIPAddress),
// the members renbeRo calls. The "router" keeps its static port mappings in memory for the process,
// reports the internal client's address as the external one and logs every change to standard error.
using System;
using System.Collections.Generic;

namespace NATUPNPLib
{
    public interface IStaticPortMapping
    {
        string ExternalIPAddress { get; }
    }

    public interface IStaticPortMappingCollection
    {
        IStaticPortMapping Add(int lExternalPort, string bstrProtocol, int lInternalPort, string bstrInternalClient, bool bEnabled, string bstrDescription);
        void Remove(int lExternalPort, string bstrProtocol);
    }

    public interface UPnPNAT
    {
        IStaticPortMappingCollection StaticPortMappingCollection { get; }
    }

    public class UPnPNATClass : UPnPNAT
    {
        private static readonly StaticPortMappingCollection router = new StaticPortMappingCollection();

        public IStaticPortMappingCollection StaticPortMappingCollection
        {
            get { return router; }
        }
    }

    internal class StaticPortMapping : IStaticPortMapping
    {
        public string ExternalIPAddress { get; set; }
    }

    internal class StaticPortMappingCollection : IStaticPortMappingCollection
    {
        private readonly Dictionary<string, StaticPortMapping> mappings = new Dictionary<string, StaticPortMapping>();

        public IStaticPortMapping Add(int lExternalPort, string bstrProtocol, int lInternalPort, string bstrInternalClient, bool bEnabled, string bstrDescription)
        {
            StaticPortMapping mapping = new StaticPortMapping { ExternalIPAddress = bstrInternalClient };
            lock (mappings)
            {
                mappings[bstrProtocol + ":" + lExternalPort] = mapping;
            }
            Console.Error.WriteLine("NATUPNPLib stand-in: mapped {0} {1}:{2} -> {3}:{4} ({5})",
                bstrProtocol, mapping.ExternalIPAddress, lExternalPort, bstrInternalClient, lInternalPort, bstrDescription);
            return mapping;
        }

        public void Remove(int lExternalPort, string bstrProtocol)
        {
            bool removed;
            lock (mappings)
            {
                removed = mappings.Remove(bstrProtocol + ":" + lExternalPort);
            }
            if (removed)
            {
                Console.Error.WriteLine("NATUPNPLib stand-in: unmapped {0} {1}", bstrProtocol, lExternalPort);
            }
        }
    }
}
