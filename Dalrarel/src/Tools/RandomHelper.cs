/*
 * Shares one Random, seeded from a new GUID's hash code, behind a lock, because Random is not safe
 * to call from several threads at once.
 */
using System;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 共享的随机数发生器(线程安全)
    /// </summary>
    internal static class RandomHelper
    {
        private static readonly Random random = new Random(Guid.NewGuid().GetHashCode());

        /// <summary>
        /// 0到maxValue-1之间的随机数，maxValue不大于0时返回0
        /// </summary>
        internal static int Next(int maxValue)
        {
            if (maxValue <= 0)
                return 0;
            lock (random)
            {
                return random.Next(maxValue);
            }
        }
    }
}
