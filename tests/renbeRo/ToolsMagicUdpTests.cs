/*
 * Sends messages between two MagicUDP instances over loopback and collects what the receiver
 * raises in a locked queue; the test thread waits on that queue with a deadline. The test checks
 * short and multi-chunk loads, and that MessageID, Master and Extend arrive unchanged. It also
 * checks that a sender restarted on the same port, whose numbering starts again, still gets its
 * new messages through whole.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dalrarel.Tools.MagicUDP;
using Xunit;

namespace Tests.renbeRo
{
    public class ToolsMagicUdpTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick a free port; the probe is closed at once, and
        /// only the number is returned.
        /// </summary>
        internal static int FreePort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        static byte[] Bytes(int length, int seed)
        {
            byte[] data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        [Fact]
        public void CarriesSmallAndMultiChunkMessagesOverLoopback()
        {
            int portA = FreePort(), portB = FreePort();
            BlockingQueue received = new BlockingQueue();
            using (MagicUDP b = new MagicUDP(portB, null))
            {
                // Every received message goes into the queue that Take waits on.
                b.ReceiveMessage += (sender, message) => received.Add(message);
                b.Active = true;
                MagicUDP a = new MagicUDP(portA, null) { Active = true };
                try
                {
                    byte[] small = Bytes(100, 1), large = Bytes(50000, 2);
                    Assert.True(a.SendMessage("127.0.0.1", portB, small));
                    UdpMessage m = received.Take();
                    Assert.Equal(small, m.GetLoad());
                    // FromPoint carries the sender's own port.
                    Assert.Equal(portA, m.FromPoint.Port);

                    // A message sent in parts keeps its number and routing fields, as a quick one does.
                    UdpMessage tagged = new UdpMessage(large, new IPEndPoint(IPAddress.Loopback, portB)) { Master = 7, Extend = 9 };
                    Assert.True(a.SendMessage(tagged));
                    m = received.Take();
                    Assert.Equal(large, m.GetLoad());
                    // The number is 2 because the small message was this sender's first.
                    Assert.Equal(2, tagged.MessageID);
                    Assert.Equal(tagged.MessageID, m.MessageID);
                    Assert.Equal(7, m.Master);
                    Assert.Equal(9, m.Extend);
                }
                finally
                {
                    // Disposing frees portA so a new instance can bind it below.
                    a.Dispose();
                }

                // A restarted sender numbers its messages from 1 again: the receiver must not
                // merge them into the message it already built under that number.
                Thread.Sleep(300);
                using (MagicUDP again = new MagicUDP(portA, null) { Active = true })
                {
                    Assert.True(again.SendMessage("127.0.0.1", portB, Bytes(100, 3)));
                    // This message is numbered 1 again, a number the receiver has already used for
                    // the first message.
                    Assert.Equal(Bytes(100, 3), received.Take().GetLoad());
                    byte[] other = Bytes(30000, 4);
                    // The restarted sender numbers this one 2, like the earlier tagged message,
                    // yet it must arrive as its own 30000 bytes.
                    Assert.True(again.SendMessage("127.0.0.1", portB, other));
                    Assert.Equal(other, received.Take().GetLoad());
                }
            }
        }

        class BlockingQueue
        {
            /// <summary>
            /// The queue doubles as the lock and the monitor, shared by Add and Take.
            /// </summary>
            readonly System.Collections.Generic.Queue<UdpMessage> items = new System.Collections.Generic.Queue<UdpMessage>();

            internal void Add(UdpMessage m)
            {
                // PulseAll wakes a Take that is waiting in Monitor.Wait.
                lock (items) { items.Enqueue(m); Monitor.PulseAll(items); }
            }

            internal UdpMessage Take()
            {
                lock (items)
                {
                    // The deadline is fixed once. Each Wait releases the lock for up to 100 ms so
                    // Add can enqueue, then the count is checked again.
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (items.Count == 0)
                    {
                        // Fails the test after 10 seconds instead of blocking forever.
                        Assert.True(DateTime.Now < end, "no message within 10 s");
                        Monitor.Wait(items, 100);
                    }
                    return items.Dequeue();
                }
            }
        }
    }
}
