/*
 * Applies changed settings to services that are already running, on loopback. The UDP bridge is
 * restarted on a new port, the transfer buffers are resized, and this peer's own name and ports
 * are changed. FakeGate takes what the bridge receives, so the test can wait for a datagram coming
 * from another thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Dalrarel.Tools.MagicUDP;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.Connections;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Xunit;

namespace Tests.renbeRo
{
    /// <summary>
    /// What MainForm's apply button hands on while renbeRo runs (Xare.ApplyNewPorts, UpdateBuffer,
    /// UpdateMyPeerInformation), on loopback only.
    /// </summary>
    [Collection("renbeRoConfig")]
    public class CoreSettingsTests
    {
        [Fact]
        public void NewPortsBuffersAndNamesTakeEffectWhileRunning()
        {
            FakeGate gate = new FakeGate();
            // The free-port helper comes from the MagicUDP tests.
            int oldPort = ToolsMagicUdpTests.FreePort(), newPort = ToolsMagicUdpTests.FreePort();
            using (MagicUdpBridge bridge = new MagicUdpBridge(gate))
            {
                bridge.Start(oldPort);
                // A second Start on the same bridge moves it to the new port.
                bridge.Start(newPort);
                // Binding the old port would throw SocketException if the bridge still held it.
                using (new UdpClient(new IPEndPoint(IPAddress.Any, oldPort))) { }   // the old port is free again
                using (MagicUDP sender = new MagicUDP(ToolsMagicUdpTests.FreePort(), null) { Active = true })
                {
                    Assert.True(sender.SendMessage("127.0.0.1", newPort, new byte[] { 1, 2, 3 }));
                    byte[] received;
                    // The bridge passes datagrams to the gate's DirectReceive; the wait gives up
                    // after 10 s.
                    Assert.True(gate.DirectReceived.TryTake(out received, 10000));
                    Assert.Equal(new byte[] { 1, 2, 3 }, received);
                }
            }

            string share = Path.Combine(RenbeRoTestHome.ConfigHome, "settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(share);
            new ShareManager(null, share);
            using (TransferService service = new TransferService(gate, 10, 10))
            {
                // The first number is the receive buffer and the second the uploader's buffer,
                // both in MB.
                service.UpdateBuffer(40, 60);
                Assert.Equal(new[] { 40, 60 }, new[] { service.ReceiveBufferMB, Uploader.TheUploader.BufferSize });
                service.UpdateBuffer(1, 5000);   // kept within 10 MB to 1 GB
                // 1 is raised to the 10 MB floor and 5000 is lowered to the 1024 MB ceiling.
                Assert.Equal(new[] { 10, 1024 }, new[] { service.ReceiveBufferMB, Uploader.TheUploader.BufferSize });
            }

            using (ActivePeerService peers = Processors.PeerService())
            {
                peers.UpdateMyPeerInformation("new name", "新名字", 7100, 7101);
                // The parameterless CreateSwapMessage reads the service's updated information, so
                // the change is visible without passing the service in.
                MSwap swap = PeersHelper.CreateSwapMessage();
                Assert.Equal(new object[] { "new name", "新名字", 7100, 7101 }, new object[] { swap.PeerName, swap.CustomName, swap.UDPPort, swap.TCPPort });
            }
        }
    }
}
