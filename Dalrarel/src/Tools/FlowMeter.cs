/*
 * Counts bytes into a ring of per-second slots, indexed by GT.TickCountInSecond modulo the ring
 * length. Every read and write first calls Advance, which zeroes the slots of seconds that passed
 * with no traffic, so each slot holds only its own second's bytes. Flow reads the slot of the
 * previous second. The average sums the completed seconds since construction, up to the window
 * size.
 */
using System;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 流量计：按秒累计流量，给出最近一秒的流量和最近若干秒的平均流量(每秒字节数)
    /// </summary>
    internal class FlowMeter
    {
        /// <summary>
        /// 平均流量和按平均流量估计的剩余时间
        /// </summary>
        internal struct FlowAndLeftTime
        {
            internal double Flow;
            internal TimeSpan LeftTime;
        }

        private readonly long[] slots;
        private readonly bool threadSafe;
        private readonly object sync = new object();
        private int lastSecond;
        private readonly int startSecond;

        /// <param name="seconds">计算平均流量的秒数</param>
        /// <param name="threadSafe">是否在多个线程中使用</param>
        internal FlowMeter(int seconds, bool threadSafe)
        {
            // One extra slot holds the second still being counted, so the window of full seconds
            // is never cut short; seconds of 0 or less still give one full second. For example,
            // seconds = 5 gives 6 slots.
            slots = new long[Math.Max(seconds, 1) + 1];
            this.threadSafe = threadSafe;
            startSecond = lastSecond = GT.TickCountInSecond;
        }

        /// <summary>
        /// 把槽推进到当前秒，清掉过期的槽
        /// </summary>
        private int Advance()
        {
            int now = GT.TickCountInSecond;
            // Steps are capped at the ring length, so after a long idle gap every slot is cleared
            // once instead of looping over the whole gap.
            int steps = Math.Min(now - lastSecond, slots.Length);
            for (int i = 1; i <= steps; i++)
                slots[(lastSecond + i) % slots.Length] = 0;
            if (now > lastSecond)
                lastSecond = now;
            return now;
        }

        internal void AddFlow(long bytes)
        {
            if (threadSafe)
            {
                lock (sync)
                {
                    slots[Advance() % slots.Length] += bytes;
                }
            }
            else
            {
                slots[Advance() % slots.Length] += bytes;
            }
        }

        /// <summary>
        /// 上一整秒的流量
        /// </summary>
        internal double Flow
        {
            get
            {
                lock (sync)
                {
                    int now = Advance();
                    return slots[(now - 1 + slots.Length) % slots.Length];
                }
            }
        }

        /// <summary>
        /// 最近若干整秒的平均流量
        /// </summary>
        internal double GetAverageFlow()
        {
            lock (sync)
            {
                int now = Advance();
                // Before the window fills, only the seconds since construction count, so a meter 2
                // seconds old averages over 2 slots rather than the full window; in its first
                // second it returns 0.
                int seconds = Math.Min(slots.Length - 1, now - startSecond);
                if (seconds <= 0)
                    return 0;
                long sum = 0;
                for (int i = 1; i <= seconds; i++)
                    sum += slots[(now - i + slots.Length) % slots.Length];
                return (double)sum / seconds;
            }
        }

        /// <summary>
        /// 平均流量及剩余leftBytes所需的时间，流量为0时剩余时间为TimeSpan.MaxValue
        /// </summary>
        internal FlowAndLeftTime GetAverageFlowAndLeftTime(long leftBytes)
        {
            FlowAndLeftTime result = new FlowAndLeftTime();
            result.Flow = GetAverageFlow();
            if (leftBytes <= 0)
                result.LeftTime = TimeSpan.Zero;
            else if (result.Flow <= 0)
                result.LeftTime = TimeSpan.MaxValue;
            else
                result.LeftTime = TimeSpan.FromSeconds(Math.Ceiling(leftBytes / result.Flow));
            return result;
        }
    }
}
