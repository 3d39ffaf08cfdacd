/*
 * Provides test doubles and checks ActivePeerService. FakeConnection turns whatever a processor
 * writes back into Message objects, and Processors calls the private ProcessMessage by reflection,
 * so handling runs synchronously on the test thread. The tests cover adding peers from swaps, the
 * activity window, cleanup of old peers, waiting on the peer list's lock, and fitting a peer list
 * into the 800-character swap field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.Messages;
using Xunit;

namespace Tests.renbeRo
{
    /// <summary>A connection that keeps what is written to it, for handing back to a processor.</summary>
    internal class FakeConnection : Connection
    {
        /// <summary>
        /// Replies in the order they were written; the tests read them on the same thread.
        /// </summary>
        internal readonly Queue<Message> Sent = new Queue<Message>();
        readonly Serializer serializer = new Serializer();

        /// <summary>
        /// The remote address set here is the sender address that processors read from a message's
        /// connection.
        /// </summary>
        internal FakeConnection(string ip, int port) : base(ConnectionType.TCPConnection)
        {
            RemoteIP = ip;
            RemotePort = port;
        }

        internal override void Write(byte[] data, int start, int length)
        {
            // Decodes with its own Serializer and points the message back at this connection, so a
            // test can see which peer it was sent to.
            Message m = serializer.FromBytes(data);
            m.Connection = this;
            Sent.Enqueue(m);
        }

        internal override void Disconnect() { }
    }

    /// <summary>A gate that reaches no network: no connections, no active peers, sends dropped, direct receives kept.</summary>
    internal class FakeGate : RenbeRoGate
    {
        internal readonly System.Collections.Concurrent.BlockingCollection<byte[]> DirectReceived = new System.Collections.Concurrent.BlockingCollection<byte[]>();

        /// <summary>
        /// Returning null means no outgoing connection is ever made.
        /// </summary>
        public Connection ConnectTo(ConnectionType connectionType, string ipHost, int port) { return null; }
        public void ConnectionEstablished(Connection connection) { }
        public void ConnectionClosed(Connection connection) { }
        public void DataReceived(Connection connection, byte[] data) { }
        public void DirectSend(string ip, int port, byte[] data) { }
        public void DirectReceive(Connection connection, byte[] data) { DirectReceived.Add(data); }
        public List<Connection> GetEstablishedConnections() { return new List<Connection>(); }
        public List<PeerInfo> GetMostActivePeers(int activeSeconds) { return new List<PeerInfo>(); }
    }

    internal static class Processors
    {
        /// <summary>Hands a message to a processor on this thread (the processors' own threads never start in tests).</summary>
        internal static void Process(MessageProcessor processor, Message message)
        {
            // ProcessMessage is looked up by name; an exception thrown inside it reaches the test
            // wrapped in TargetInvocationException.
            typeof(MessageProcessor).GetMethod("ProcessMessage", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(processor, new object[] { message });
        }

        /// <summary>An active peer service on the test configuration (its thread waits, no discovery).</summary>
        internal static ActivePeerService PeerService()
        {
            // Touching ConfigHome runs RenbeRoTestHome's static constructor first, so the service
            // reads its configuration from the temporary folder.
            Assert.NotNull(RenbeRoTestHome.ConfigHome);
            return new ActivePeerService(new FakeGate());
        }
    }

    [Collection("renbeRoConfig")]
    public class PeersTests
    {
        class Observer : IActivePeerObserver
        {
            internal int Changes;
            public void OnActivePeerChanged() { Changes++; }
        }

        [Fact]
        public void SwapAddsItsSenderAndRelayedPeersKeepsTheSenderActiveAndOldPeersDropOut()
        {
            using (ActivePeerService service = Processors.PeerService())
            {
                Observer observer = new Observer();
                service.HookObserver(observer);
                MSwap swap = PeersHelper.CreateSwapMessage(new List<PeerInfo>
                {
                    new PeerInfo("P3") { PeerName = "c&d?", CustomName = "丙", IP = "10.77.0.3", UDPPort = 6200, TCPPort = 6201 },
                });
                swap.PeerID = "P1";
                swap.PeerName = "alice";
                swap.Hops = 0;
                // The sender's IP is taken from this connection, which is why P1's IP and LocalIP
                // equal its address.
                swap.Connection = new FakeConnection("10.77.0.1", 6200);
                Processors.Process(service, swap);

                List<PeerInfo> peers = service.GetMostActivePeers(60);
                Assert.Equal(2, peers.Count);
                PeerInfo p1 = peers.Find(p => p.PeerID == "P1"), p3 = peers.Find(p => p.PeerID == "P3");
                Assert.Equal(new object[] { "alice", "10.77.0.1", "10.77.0.1", swap.UDPPort, swap.TCPPort },
                    new object[] { p1.PeerName, p1.IP, p1.LocalIP, p1.UDPPort, p1.TCPPort });
                Assert.Equal(new object[] { "c&d?", "丙", "10.77.0.3", 6201 }, new object[] { p3.PeerName, p3.CustomName, p3.IP, p3.TCPPort });
                // One swap that brought in two new peers caused two notifications.
                Assert.Equal(2, observer.Changes);

                // Seen again 400 s later: the sender is active again, a peer it only relays is not.
                p1.ActiveTime -= 400;
                p3.ActiveTime -= 400;
                // P1 becomes active again because it sent the swap; P3 is only relayed and already
                // known, so its time stays old and no notification follows.
                Processors.Process(service, swap);
                PeerInfo active = Assert.Single(service.GetMostActivePeers(300));
                Assert.Equal("P1", active.PeerID);
                Assert.Equal(2, observer.Changes);

                // A swap bearing this service's own InstanceID is ignored, so the count stays at
                // 2.
                swap.PeerID = service.MyPeerInfo.InstanceID;   // its own swap is not a peer
                Processors.Process(service, swap);
                Assert.Equal(2, service.PeersCount);

                // The cleanup drops the peer silent for more than 30 minutes and tells the list.
                Assert.Equal(1, service.CleanOldPeers(active.ActiveTime + 1500));
                Assert.Equal("P1", Assert.Single(service.GetMostActivePeers(3600)).PeerID);
                Assert.Equal(3, observer.Changes);
            }
        }

        [Fact]
        public void ASwapMessageWaitsWhileAnotherThreadChangesThePeers()
        {
            using (ActivePeerService service = Processors.PeerService())
            {
                // The private list object whose lock the service's own methods take.
                object peers = typeof(ActivePeerService).GetField("activePeers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
                System.Threading.Tasks.Task<MSwap> built;
                lock (peers)   // as AddPeerInfo and RemovePeerInfo hold it
                {
                    built = System.Threading.Tasks.Task.Run(() => service.CreateSwapMessage(10, 0));
                    // CreateSwapMessage on another thread must still be blocked after 500 ms while
                    // the test holds the lock, then finish once it is released.
                    Assert.False(built.Wait(500));
                }
                Assert.True(built.Wait(5000));
            }
        }

        [Fact]
        public void PeersEncodeAndDecode()
        {
            using (ActivePeerService service = Processors.PeerService())
            {
                List<PeerInfo> many = new List<PeerInfo>();
                // The ?, & and = characters and non-ASCII names check the escaping of each field.
                for (int i = 0; i < 30; i++)
                    many.Add(new PeerInfo("ID" + i) { PeerName = "n?&=" + i, CustomName = "自定义", IP = "10.0.0." + i, UDPPort = 6200 + i, TCPPort = 7000 + i });
                MSwap swap = PeersHelper.CreateSwapMessage(many);
                Assert.Equal(service.MyPeerInfo.InstanceID, swap.PeerID);
                Assert.True(swap.PeersInformation.Length <= 800);
                List<PeerInfo> back = PeersHelper.DecodePeerInfo(swap.PeersInformation);
                Assert.InRange(back.Count, 5, 29);   // as many as fit in 800 characters, in order
                for (int i = 0; i < back.Count; i++)
                {
                    // The decoded peers are the first ones of the list, in order, with every field
                    // intact.
                    Assert.Equal(new object[] { "ID" + i, "n?&=" + i, "自定义", "10.0.0." + i, 6200 + i, 7000 + i },
                        new object[] { back[i].PeerID, back[i].PeerName, back[i].CustomName, back[i].IP, back[i].UDPPort, back[i].TCPPort });
                }
                // Changing the version tag makes the decoder return an empty list.
                Assert.Empty(PeersHelper.DecodePeerInfo(swap.PeersInformation.Replace("V1?", "V7?")));
                // A swap built without peers decodes to an empty list.
                Assert.Empty(PeersHelper.DecodePeerInfo(PeersHelper.CreateSwapMessage().PeersInformation));
            }
        }
    }
}
