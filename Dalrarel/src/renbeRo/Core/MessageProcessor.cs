/*
 * Gives each channel one background thread that takes incoming messages off a queue and hands them
 * one at a time to ProcessMessage, with one MClock for each second. Nothing is processed until the
 * static StartMessageProcessors flag is set, and Input keeps queuing in the meantime. Stop clears
 * running and wakes the thread, and Dispose also drops queued messages. Outgoing messages are
 * serialized through this processor's Serializer under a lock and sent over a connection or
 * directly through the gate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.SystemMessages;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core
{
    /// <summary>
    /// 消息处理器：一个通道的消息在自己的线程上排队处理，每秒还收到一个MClock
    /// </summary>
    internal abstract class MessageProcessor : IDisposable
    {
        /// <summary>
        /// 所有消息处理器开始处理消息(之前收到的消息先排队)
        /// </summary>
        internal static volatile bool StartMessageProcessors = false;

        protected RenbeRoGate renbeRoGate;
        protected Module logModule = Module.System;

        private Queue<Message> inputs = new Queue<Message>();
        /// <summary>
        /// Locked in ToBytes, so concurrent senders never use it at the same time.
        /// </summary>
        private Serializer serializer = new Serializer();
        /// <summary>
        /// The field is volatile, so Stop's write ends the loop in Run and makes Input reject new
        /// messages.
        /// </summary>
        private volatile bool running = true;
        private Thread thread;

        internal MessageProcessor(RenbeRoGate gate, Channel channel)
        {
            renbeRoGate = gate;
            ChannelID = channel;
            thread = new Thread(Run);
            thread.IsBackground = true;
            // The thread is named after the channel, and it idles until StartMessageProcessors is
            // set.
            thread.Name = channel.ToString();
            thread.Start();
        }

        internal Channel ChannelID { get; private set; }

        /// <summary>
        /// 当前的秒数(GT.TickCountInSecond)
        /// </summary>
        protected int Now
        {
            get { return GT.TickCountInSecond; }
        }

        /// <summary>
        /// 处理一个消息，在处理器的线程上调用
        /// </summary>
        protected abstract void ProcessMessage(Message message);

        /// <summary>
        /// 收到的消息排队等待处理
        /// </summary>
        internal void Input(Message message)
        {
            if (message == null || !running)
            {
                return;
            }
            lock (inputs)
            {
                inputs.Enqueue(message);
                // Pulse wakes the thread if it is waiting in Run.
                Monitor.Pulse(inputs);
            }
        }

        private void Run()
        {
            int lastClock = -1;
            while (running)
            {
                if (!StartMessageProcessors)
                {
                    // Polls every 100 ms until the flag is set, while queued messages wait.
                    Thread.Sleep(100);
                    continue;
                }

                //每秒一个时钟消息，落下的秒数补上(最多5秒)
                int second = GT.TickCountInSecond;
                // Resynchronizes on the first pass, after a gap of more than 5 seconds, or when
                // the tick seconds go backwards, so only the current second's clock is sent. For
                // example, lastClock 10 and second 13 sends 11, 12 and 13, while second 20 sends
                // only 20.
                if (lastClock < 0 || second - lastClock > 5 || second < lastClock)
                {
                    lastClock = second - 1;
                }
                while (lastClock < second && running)
                {
                    lastClock++;
                    // Clocks are handled before the queue on every pass, so a steady flow of
                    // messages cannot hold them back.
                    Handle(new MClock() { TickSecond = lastClock });
                }

                Message message = null;
                lock (inputs)
                {
                    if (inputs.Count == 0)
                    {
                        // Waits at most 100 ms, so the clock loop runs again about ten times a
                        // second even when no messages arrive.
                        Monitor.Wait(inputs, 100);
                    }
                    if (inputs.Count > 0)
                    {
                        message = inputs.Dequeue();
                    }
                }
                if (message != null)
                {
                    // Only one message is handled per pass, so the clock is checked between
                    // messages.
                    Handle(message);
                }
            }
        }

        private void Handle(Message message)
        {
            try
            {
                // Exceptions are logged and swallowed, so one bad message does not end the
                // channel's thread.
                ProcessMessage(message);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// 通过连接发送消息
        /// </summary>
        internal void SendMessageOut(Connection connection, Message message)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            connection.Write(ToBytes(message));
        }

        /// <summary>
        /// 不经过连接直接发送消息
        /// </summary>
        internal void DirectSend(string ip, int port, Message message)
        {
            // An empty IP or a port of 0 or less drops the message without error.
            if (string.IsNullOrEmpty(ip) || port <= 0)
            {
                return;
            }
            renbeRoGate.DirectSend(ip, port, ToBytes(message));
        }

        private byte[] ToBytes(Message message)
        {
            lock (serializer)
            {
                return serializer.ToBytes(message);
            }
        }

        protected void Log(string text)
        {
            RenbeRoLog.Log(logModule, LogType.Hint, text);
        }

        protected void Log(Exception ex)
        {
            RenbeRoLog.Log(logModule, LogType.Error, ex);
        }

        /// <summary>
        /// 停止处理消息
        /// </summary>
        internal void Stop()
        {
            running = false;
            lock (inputs)
            {
                // Wakes a thread blocked in Monitor.Wait, so it sees running as false without
                // waiting out the timeout.
                Monitor.PulseAll(inputs);
            }
        }

        public virtual void Dispose()
        {
            Stop();
            lock (inputs)
            {
                // Clearing after Stop discards messages not yet taken; one already dequeued by Run
                // may still be handled.
                inputs.Clear();
            }
        }
    }
}
