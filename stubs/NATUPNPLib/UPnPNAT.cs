// Stand-in for NATUPNPLib (the interop assembly of the router's UPnP NAT COM library, Interop.NATUPNPLib):
// UPnPNATClass, IStaticPortMappingCollection and IStaticPortMapping with the members renbeRo calls.
// The "router" keeps its static port mappings in memory for the process and logs every change
// to standard error. Its external address is NATUPNPLIB_EXTERNAL_IP when set, else the internal client's.
using System;
using System.Collections.Generic;

namespace NATUPNPLib
{
    public interface IStaticPortMapping
    {
        string ExternalIPAddress { get; }
        int ExternalPort { get; }
        int InternalPort { get; }
        string Protocol { get; }
        string InternalClient { get; }
        bool Enabled { get; }
        string Description { get; }
    }

    public interface IStaticPortMappingCollection
    {
        IStaticPortMapping Add(int lExternalPort, string bstrProtocol, int lInternalPort, string bstrInternalClient, bool bEnabled, string bstrDescription);
        void Remove(int lExternalPort, string bstrProtocol);
        IStaticPortMapping this[int lExternalPort, string bstrProtocol] { get; }
        int Count { get; }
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
        public int ExternalPort { get; set; }
        public int InternalPort { get; set; }
        public string Protocol { get; set; }
        public string InternalClient { get; set; }
        public bool Enabled { get; set; }
        public string Description { get; set; }
    }

    internal class StaticPortMappingCollection : IStaticPortMappingCollection
    {
        private readonly Dictionary<string, StaticPortMapping> mappings = new Dictionary<string, StaticPortMapping>();

        private static string KeyOf(int port, string protocol)
        {
            return (protocol ?? string.Empty).ToUpperInvariant() + ":" + port;
        }

        public IStaticPortMapping Add(int lExternalPort, string bstrProtocol, int lInternalPort, string bstrInternalClient, bool bEnabled, string bstrDescription)
        {
            string protocol = (bstrProtocol ?? string.Empty).ToUpperInvariant();
            if ((protocol != "UDP" && protocol != "TCP") || lExternalPort <= 0 || lExternalPort > 65535
                || lInternalPort <= 0 || lInternalPort > 65535 || string.IsNullOrEmpty(bstrInternalClient))
            {
                throw new ArgumentException("Invalid port mapping");
            }
            string external = Environment.GetEnvironmentVariable("NATUPNPLIB_EXTERNAL_IP");
            StaticPortMapping mapping = new StaticPortMapping
            {
                ExternalIPAddress = string.IsNullOrEmpty(external) ? bstrInternalClient : external,
                ExternalPort = lExternalPort,
                InternalPort = lInternalPort,
                Protocol = protocol,
                InternalClient = bstrInternalClient,
                Enabled = bEnabled,
                Description = bstrDescription
            };
            lock (mappings)
            {
                mappings[KeyOf(lExternalPort, protocol)] = mapping;
            }
            Console.Error.WriteLine("NATUPNPLib stand-in: mapped {0} {1}:{2} -> {3}:{4} ({5})",
                protocol, mapping.ExternalIPAddress, lExternalPort, bstrInternalClient, lInternalPort, bstrDescription);
            return mapping;
        }

        public void Remove(int lExternalPort, string bstrProtocol)
        {
            bool removed;
            lock (mappings)
            {
                removed = mappings.Remove(KeyOf(lExternalPort, bstrProtocol));
            }
            if (!removed)
            {
                throw new ArgumentException("No such port mapping");
            }
            Console.Error.WriteLine("NATUPNPLib stand-in: unmapped {0} {1}", bstrProtocol, lExternalPort);
        }

        public IStaticPortMapping this[int lExternalPort, string bstrProtocol]
        {
            get
            {
                lock (mappings)
                {
                    StaticPortMapping m;
                    return mappings.TryGetValue(KeyOf(lExternalPort, bstrProtocol), out m) ? m : null;
                }
            }
        }

        public int Count
        {
            get { lock (mappings) { return mappings.Count; } }
        }
    }
}
