/*
 * Converts between DateTime values and whole-second counts measured from two fixed base instants,
 * one for XM time and one for DD time. The no-argument and bool overloads only choose local or UTC
 * "now" and delegate to the DateTime overload.
 */
namespace Dalrarel.Tools
{
    using System;

    internal class HTime
    {
        #region XM Time
        private static readonly DateTime XMTimeBase = new DateTime(1976, 9, 7);

        internal static int XMTime()
        {
            return XMTime(DateTime.Now);
        }

        internal static int XMTime(bool UTCTime)
        {
            return XMTime(UTCTime ? DateTime.UtcNow : DateTime.Now);
        }

        /// <summary>
        /// Times before the base give 0. Otherwise Convert.ToInt32 rounds to the nearest second, so
        /// 90.6 s after the base gives 91, and a span above int.MaxValue seconds throws
        /// OverflowException.
        /// </summary>
        internal static int XMTime(DateTime time)
        {
            if (time >= XMTimeBase)
                return Convert.ToInt32((time - XMTimeBase).TotalSeconds);
            else
                return 0;
        }

        /// <summary>
        /// This reverses XMTime without clamping. The int is widened before multiplying by ticks
        /// per second, and a negative count yields a time before the base.
        /// </summary>
        internal static DateTime XMTimeToDateTime(int time)
        {
            return XMTimeBase + new TimeSpan((long)time * TimeSpan.TicksPerSecond);
        }
        #endregion

        #region DD Time
        private static readonly DateTime DDTimeBase = new DateTime(2008, 1, 27);

        internal static int DDTime()
        {
            return DDTime(DateTime.Now);
        }

        internal static int DDTime(bool UTCTime)
        {
            return DDTime(UTCTime ? DateTime.UtcNow : DateTime.Now);
        }

        /// <summary>
        /// Same rules as XMTime(DateTime), measured from the DD base.
        /// </summary>
        internal static int DDTime(DateTime time)
        {
            if (time >= DDTimeBase)
                return Convert.ToInt32((time - DDTimeBase).TotalSeconds);
            else
                return 0;
        }

        internal static DateTime DDTimeToDateTime(int time)
        {
            return DDTimeBase + new TimeSpan((long)time * TimeSpan.TicksPerSecond);
        }
        #endregion
    }
}
