/*
 * Pairs one datagram's full byte image (header plus payload) with its remote endpoint. Static
 * helpers stamp the signature and version into a ChunkHead.
 */
namespace Dalrarel.Tools.MagicUDP
{
    using System;
    using System.Net;
    using System.Runtime.InteropServices;

    internal class Chunk
    {
        internal const UInt16 CHUNK_SIGNATURE = 0xBCAE;
        internal const byte CHUNK_VERSION = 9;
        /// <summary>
        /// The marshalled size of ChunkHead, which is the number of header bytes at the start of
        /// every datagram.
        /// </summary>
        internal static readonly int HEAD_LENGTH = Marshal.SizeOf(typeof(ChunkHead));

        internal Chunk(byte[] load, IPEndPoint point)
        {
            Load = load;
            Point = point;
        }

        internal static ChunkHead CreateHead()
        {
            ChunkHead head = new ChunkHead();
            InitializeHead(ref head);
            return head;
        }

        internal static void InitializeHead(ref ChunkHead head)
        {
            head.SIGNATURE = CHUNK_SIGNATURE;
            head.Version = CHUNK_VERSION;
        }

        internal byte[] Load { get; private set; }

        internal IPEndPoint Point { get; private set; }
    }
}
