/*
 * Reassembles one large message from MessagePart chunks. The constructor sizes a buffer to the
 * announced total and builds a map with one empty slot per PMTU-sized piece. MergeChunk copies
 * each piece into place, marks its slot, and returns the finished UdpMessage only when no slot is
 * pending. The static helpers convert a ChunkHead to and from its marshalled bytes through
 * caller-supplied unmanaged memory of HEAD_LENGTH bytes.
 */
namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Runtime.InteropServices;

    internal class MessageBuilder
    {
        private readonly int PMTUSize;

        private const int MAP_EMPTY = -1;
        private const int MAP_READY = 0;

        private byte[] dataLoad;
        private int[] chunkMap;

        internal MessageBuilder(int pmtuSize, int msgSize)
        {
            if (pmtuSize <= 0)
                throw new ArgumentOutOfRangeException("pmtuSize");
            if (msgSize < 0)
                throw new ArgumentOutOfRangeException("msgSize");
            PMTUSize = pmtuSize;
            dataLoad = new byte[msgSize];
            // Ceiling division: 20000 bytes with an 8192-byte PMTU gives 3 slots (8192, 8192 and
            // 3616 bytes). A size of zero gives no slots, so every later chunk is rejected.
            int chunkCount = (msgSize + pmtuSize - 1) / pmtuSize;
            chunkMap = new int[chunkCount];
            for (int i = 0; i < chunkCount; i++)
                chunkMap[i] = MAP_EMPTY;
        }

        internal UdpMessage MergeChunk(ChunkHead head, byte[] rawChunk)
        {
            int chunkLength = head.Length;
            int chunkIndex = head.Chunk;

            // A chunk is dropped unless its length fits the PMTU, its index is an existing slot,
            // its MtuKB matches this builder, the raw bytes hold header plus length, and the piece
            // ends inside the buffer.
            if (rawChunk == null || chunkLength < 0 || chunkLength > PMTUSize)
                return null;
            if (chunkIndex >= chunkMap.Length || head.MtuKB * 1024 != PMTUSize)
                return null;
            if ((long)Chunk.HEAD_LENGTH + chunkLength > rawChunk.Length)
                return null;
            long memPos = (long)chunkIndex * PMTUSize;
            if (memPos + chunkLength > dataLoad.Length)
                return null;
            Array.Copy(rawChunk, Chunk.HEAD_LENGTH, dataLoad, (int)memPos, chunkLength);
            // A duplicate piece rewrites the same bytes and leaves the slot ready.
            chunkMap[chunkIndex] = MAP_READY;
            if (NextRequestPoint() >= 0)
                return null;
            return new UdpMessage(dataLoad) { MessageID = head.MessageID, Master = head.Master, Extend = head.Extend };
        }

        /// <summary>
        /// Returns the first empty slot, otherwise the slot with the smallest positive mark,
        /// otherwise -1, which MergeChunk treats as complete.
        /// </summary>
        private int NextRequestPoint()
        {
            int result = -1;
            int mark = int.MaxValue;
            for (int i = 0; i < chunkMap.Length; i++)
            {
                int value = chunkMap[i];
                if (value == MAP_EMPTY)
                    return i;
                if (value > MAP_READY && value < mark)
                {
                    mark = value;
                    result = i;
                }
            }
            return result;
        }

        internal static void HeadToBytes(ChunkHead head, IntPtr pHead, byte[] buffer)
        {
            Marshal.StructureToPtr(head, pHead, true);
            Marshal.Copy(pHead, buffer, 0, Chunk.HEAD_LENGTH);
        }

        internal static void HeadFromBytes(byte[] buffer, IntPtr pHead, ref ChunkHead head)
        {
            Marshal.Copy(buffer, 0, pHead, Chunk.HEAD_LENGTH);
            head = (ChunkHead)Marshal.PtrToStructure(pHead, typeof(ChunkHead));
        }
    }
}
