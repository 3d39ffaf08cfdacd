/*
 * Converts between DateTime values and whole-second counts measured from one of two fixed base
 * moments, XMTimeBase or DDTimeBase, with the same set of helpers for each base. The count
 * overloads take the current local time, the current UTC time or a given time, and return 0 for
 * any time before the base. The ToDateTime methods add the seconds back onto the base.
 */
using System;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 时间格式有1976年9月7日和2008年1月27日两个基准时间。
    /// 此处将以秒计的时间值与DateTime格式相互转换，方便显示。
    /// </summary>
    class HTime
    {
        private static readonly DateTime XMTimeBase = new DateTime(1976, 9, 7);
        private static readonly DateTime DDTimeBase = new DateTime(2008, 1, 27);

        internal static int XMTime()
        {
            return XMTime(DateTime.Now);
        }

        internal static int XMTime(bool UTCTime)
        {
            return XMTime(UTCTime ? DateTime.UtcNow : DateTime.Now);
        }

        internal static int XMTime(DateTime time)
        {
            // Subtraction compares raw ticks and ignores DateTimeKind, so the UTC overload differs
            // from the local one by the zone offset. Convert.ToInt32 rounds to the nearest second,
            // taking the even value on a half. It throws OverflowException past int.MaxValue
            // seconds, about 68 years after the base.
            if (time >= XMTimeBase)
            {
                return Convert.ToInt32((time - XMTimeBase).TotalSeconds);
            }
            return 0;
        }
        
        internal static DateTime XMTimeToDateTime(int time)
        {
            // Seconds times TicksPerSecond gives 100 ns ticks. TicksPerSecond is a long, which
            // keeps 3600 s → 36,000,000,000 ticks from overflowing int.
            return XMTimeBase + new TimeSpan(time * TimeSpan.TicksPerSecond);
        }


        internal static int DDTime()
        {
            return DDTime(DateTime.Now);
        }

        internal static int DDTime(bool UTCTime)
        {
            return DDTime(UTCTime ? DateTime.UtcNow : DateTime.Now);
        }

        internal static int DDTime(DateTime time)
        {
            if (time >= DDTimeBase)
            {
                return Convert.ToInt32((time - DDTimeBase).TotalSeconds);
            }
            return 0;
        }
        
        internal static DateTime DDTimeToDateTime(int time)
        {
            return DDTimeBase + new TimeSpan(time * TimeSpan.TicksPerSecond);
        }
    }
}
