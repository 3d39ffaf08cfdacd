/*
 * Makes random non-negative 64-bit partner IDs and process-wide increasing message IDs.
 */
namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Threading;

    internal class IDGenerator
    {
        private static int messageID = 1;

        internal static Int64 CreatePartnerID()
        {
            byte[] gid = Guid.NewGuid().ToByteArray();
            Int64 result = new Random().Next();
            Int32 index = 0;
            // XORs GUID byte i into byte position i % 8 of a random seed, so bytes 0 and 8 share
            // the lowest byte. The final mask clears the sign bit.
            foreach (byte bit in gid)
            {
                Int64 l = bit;
                result = result ^ (l << (index++ % 8 * 8));
            }

            return (result & long.MaxValue);
        }

        /// <summary>
        /// The increment is atomic, and since the counter starts at 1, the first ID returned is 2.
        /// </summary>
        internal static int CreateMessageID()
        {
            return Interlocked.Increment(ref messageID);
        }
    }
}
