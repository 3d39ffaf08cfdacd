/*
 * Runs one UDP socket on behalf of a PeerPool. The constructor starts two background threads, and
 * both idle until setting Active creates and binds the socket. The receive thread hands each
 * datagram to peerPool.ProcessReceivedChunk and raises ReceiveMessage for any message returned.
 * The send thread drains the queue that SendChunk fills, and SendChunk is the IChunkSender entry
 * the pool is given, so all outgoing data leaves as queued chunks. Dispose closes the socket,
 * stops both loops and disposes the pool.
 */
namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    internal class MagicUDP : IChunkSender, IDisposable
    {
        internal const int DefaultPort = 2010;

        internal event ReceiveMessageEvent ReceiveMessage;

        internal MagicUDP()
            : this(DefaultPort, null)
        {
        }

        internal MagicUDP(int port)
            : this(port, null)
        {
        }

        /// <summary>
        /// Every ReceiveFrom overwrites this with the sender's address, and only the receive thread
        /// uses it.
        /// </summary>
        private EndPoint receiveRemoteIP = new IPEndPoint(IPAddress.Any, 0);



        private PeerPool peerPool;
        private Socket udpSocket;
        private int seconds;
        private string peerid;



        /// <summary>
        /// 128 KB exceeds the largest IPv4 UDP payload, so this buffer never truncates a datagram.
        /// </summary>
        internal const int RECEIVE_BUFFER_SIZE = 128 * 1024;

        private byte[] receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];
        /// <summary>
        /// Both thread loops check this flag, and Dispose clears it to let them exit.
        /// </summary>
        private bool running = true;

        /// <summary>
        /// SendChunk fills this queue from any thread and the send thread drains it. Every access
        /// locks the queue object itself.
        /// </summary>
        private Queue<Chunk> sendOutChuncks = new Queue<Chunk>();

        internal MagicUDP(int port, string pid)
        {
            Port = port;

            // Without a given ID, the local peer ID is a fresh GUID written as 32 uppercase hex
            // digits.
            if (string.IsNullOrEmpty(pid))
                peerid = Guid.NewGuid().ToString("N").ToUpper();
            else
                peerid = pid;
            peerPool = new PeerPool(peerid, this);

            new Thread(() =>
            {
                while (running)
                {
                    // Any exception, such as the socket being closed during ReceiveFrom, is
                    // swallowed, and the loop starts over by checking udpSocket again.
                    try
                    {
                        if (udpSocket != null)
                            DoReceiveChunks();
                        else
                            Thread.Sleep(200);
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();

            new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        if (udpSocket != null)
                            DoSendChunks();
                        else
                            Thread.Sleep(200);
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        private void DoReceiveChunks()
        {
            while (running)
            {
                // The loop polls Available rather than blocking in ReceiveFrom, sleeping 10 ms
                // when nothing waits, so it regularly rechecks running.
                if (udpSocket.Available > 0)
                {
                    int size = udpSocket.ReceiveFrom(receiveBuffer, ref receiveRemoteIP);
                    if (size > 0)
                    {
                        UdpMessage msg = peerPool.ProcessReceivedChunk((IPEndPoint)receiveRemoteIP, receiveBuffer, size);
                        // Handler exceptions are swallowed so one failing subscriber cannot stop
                        // receiving. The continue skips the sleep while datagrams keep arriving.
                        if (msg != null && ReceiveMessage != null)
                            try
                            {
                                ReceiveMessage(this, msg);
                            }
                            catch { }
                        continue;
                    }
                }
                Thread.Sleep(10);
            }
        }

        private void DoSendChunks()
        {
            const int sleepms = 100;
            int mark = 0;
            while (running)
            {
                Chunk chunk;
                lock (sendOutChuncks)
                {
                    chunk = sendOutChuncks.Count > 0 ? sendOutChuncks.Dequeue() : null;
                }
                if (chunk != null)
                {
                    byte[] load = chunk.Load;
                    // Sends asynchronously without a callback, so the loop takes the next chunk at
                    // once.
                    udpSocket.BeginSendTo(load, 0, load.Length, SocketFlags.None, chunk.Point, null, null);
                }
                else
                {
                    Thread.Sleep(sleepms);
                    // Only idle sleeps count toward the second. After ten empty 100 ms polls,
                    // peerPool.Check receives the current seconds value, which then grows by one.
                    // While the queue never empties, Check is not called.
                    if ((mark += sleepms) >= 1000)
                    {
                        mark = 0;
                        peerPool.Check(seconds++);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the pool's result is positive.
        /// </summary>
        internal bool SendMessage(UdpMessage message)
        {
            return peerPool.SendMessage(message) > 0;
        }

        internal bool SendMessage(string ip, int port, byte[] data)
        {
            IPAddress target;
            // An unparsable address returns false instead of throwing.
            if (!IPAddress.TryParse(ip, out target))
                return false;
            return SendMessage(new IPEndPoint(target, port), data);
        }

        internal bool SendMessage(IPEndPoint target, byte[] data)
        {
            UdpMessage msg = new UdpMessage(data, target);
            return peerPool.SendMessage(msg) > 0;
        }


        /// <summary>
        /// Returns the queue length after adding, which is always at least 1.
        /// </summary>
        public int SendChunk(Chunk chunk)
        {
            int result;
            lock (sendOutChuncks)
            {
                sendOutChuncks.Enqueue(chunk);
                result = sendOutChuncks.Count;
            }
            return result;
        }

        internal int Port { get; set; }

        internal bool Active
        {
            get { return udpSocket != null; }
            set
            {
                if (value)
                {
                    // Turning on an already open socket does nothing. The bind covers every IPv4
                    // address on Port, so a Port change only takes effect on the next activation.
                    if (udpSocket != null)
                        return;
                    udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    udpSocket.Bind(new IPEndPoint(IPAddress.Any, Port));
                }
                else
                {
                    if (udpSocket == null)
                        return;
                    // udpSocket is cleared in finally, so the object reads inactive even if Close
                    // throws.
                    try
                    {
                        udpSocket.Close();
                    }
                    catch (Exception) { }
                    finally { udpSocket = null; }
                }
            }
        }

        internal string PeerID
        {
            get { return peerid; }
            set
            {
                // The pool is told only when the ID actually changes.
                if (peerid != value)
                {
                    peerid = value;
                    peerPool.UpdateLocalPeerID(value);
                }
            }
        }

        public void Dispose()
        {
            // running is cleared in finally so both threads stop even if closing the socket fails.
            // The pool is disposed after that.
            try
            {
                Active = false;
            }
            catch (Exception) { }
            finally { running = false; }

            try
            {
                peerPool.Dispose();
            }
            catch { }
        }
    }
}
