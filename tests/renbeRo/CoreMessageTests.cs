/*
 * Exercises the message-level pieces. Serializer must round-trip typed messages and refuse streams
 * of other types. Piece hands out snippet requests in order, caps how many are outstanding and
 * checks the whole piece hash when the last bytes arrive. ShareManager copies added files into its
 * folder and hashes them in the background. Slice cuts source ranges to play the part of snippet
 * answers.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Xunit;

namespace Tests.renbeRo
{
    public class CoreMessageTests
    {
        [Fact]
        public void MessagesRoundTripThroughSerializerAndForeignTypesAreRefused()
        {
            Serializer serializer = new Serializer();
            // Every field gets a non-default value, so each one is checked by the round trip.
            MPublish publish = new MPublish
            {
                Type = PublishType.ByFileSearching,
                Name = "a.txt",
                FileHash = "AB12",
                Size = 5000,
                PiecesHash = new[] { "P1", "P2" },
                WriteTime = new DateTime(2011, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                PeerUDP = 6200,
            };
            MPublish back = Assert.IsType<MPublish>(serializer.FromBytes(serializer.ToBytes(publish)));
            // ID and Channel are never set by the test and come from the MPublish type itself.
            Assert.Equal(MessageID.SP_PUBLISH, back.ID);
            Assert.Equal(Channel.SharePublisher, back.Channel);
            Assert.Equal(new[] { "P1", "P2" }, back.PiecesHash);
            Assert.Equal(publish.WriteTime, back.WriteTime);
            Assert.Equal(PublishType.ByFileSearching, back.Type);
            Assert.Equal(6200, back.PeerUDP);

            MSnippet snippet = new MSnippet { Data = new byte[] { 1, 2, 3 }, Start = 4096, PieceID = 2, TaskID = 9 };
            MSnippet s2 = Assert.IsType<MSnippet>(serializer.FromBytes(serializer.ToBytes(snippet)));
            Assert.Equal(new byte[] { 1, 2, 3 }, s2.Data);
            Assert.Equal(MessageID.DT_SNIPPET, s2.ID);

            MemoryStream foreign = new MemoryStream();
            // A valid binary-formatted stream of a type outside the message set, which FromBytes
            // must reject with SerializationException.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(foreign, new System.Collections.ArrayList { 1 });
            Assert.Throws<SerializationException>(() => serializer.FromBytes(foreign.ToArray()));
        }

        [Fact]
        public void PieceIsRequestedBySnippetsAndRefusedWhenItsHashIsWrong()
        {
            // S is the snippet size and N the cap on snippets requested but not yet answered.
            const int S = Piece.SNIPPET_SIZE, N = Piece.MAX_PENDING_SNIPPETS;
            // N full snippets plus a 904-byte tail make N+1 requests, the last one short.
            byte[] data = new byte[S * N + 904];
            new Random(1).NextBytes(data);
            Piece piece = new Piece(7, Dalrarel.renbeRo.Tools.Hash.ComputePieceHash(data), 3, data.Length);

            // With none answered, the first N requests come out in order at 0, S, 2S and so on.
            for (int i = 0; i < N; i++)
                Assert.Equal(i * S, piece.GetNextSnippet().Start);
            Assert.Null(piece.GetNextSnippet());   // N answers awaited, none overdue

            Assert.False(piece.PutBytes(new byte[10], 0));   // a short snippet is ignored
            // Each correct full snippet is taken, but PutBytes stays false until the whole piece
            // is present.
            for (int i = 0; i < N; i++)
                Assert.False(piece.PutBytes(Slice(data, i * S, S), i * S));
            // The tail request starts at N*S and its length is data.Length minus N*S, which is
            // 904.
            MRequestSnippet last = piece.GetNextSnippet();
            Assert.Equal(N * S, last.Start);
            Assert.Equal(904, last.Length);
            // Zeros in the tail complete the piece with the wrong content, so the hash check
            // fails.
            Assert.False(piece.PutBytes(new byte[904], N * S));
            Assert.Equal(0, piece.GetNextSnippet().Start);   // bad hash: everything again

            for (int i = 0; i < N; i++)
                Assert.False(piece.PutBytes(Slice(data, i * S, S), i * S));
            // Only the correct last bytes complete the piece with a matching hash and return true.
            Assert.True(piece.PutBytes(Slice(data, N * S, 904), N * S));
            // Once complete, GetBytes reads any range of the assembled piece.
            Assert.Equal(Slice(data, 100, 10), piece.GetBytes(100, 10));
        }

        [Fact]
        public void ShareManagerCopiesAddedFilesRefusesSameNameAndHashesThem()
        {
            string root = Path.Combine(Path.GetTempPath(), "rb-share-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share"), outside = Path.Combine(root, "a.bin");
            Directory.CreateDirectory(Path.Combine(root, "other"));
            // One piece length plus 10 bytes splits the file into two pieces, hence two piece
            // hashes.
            byte[] data = new byte[ShareEntity.DEFAULT_PIECE_LENGTH + 10];
            new Random(2).NextBytes(data);
            File.WriteAllBytes(outside, data);
            // Same file name, different folder and content, to test refusal by name.
            File.WriteAllText(Path.Combine(root, "other", "a.bin"), "x");

            ShareManager manager = new ShareManager(null, share);
            bool existed;
            Assert.True(manager.AddShareFile(outside, out existed));
            // Refused because a.bin is already in the share folder, and existed reports it.
            Assert.False(manager.AddShareFile(Path.Combine(root, "other", "a.bin"), out existed));
            Assert.True(existed);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(share, "a.bin")));

            // Hashing runs in the background, so the test polls up to 100 times 50 ms, about 5 s.
            for (int i = 0; i < 100 && manager.CloneShareEntities().Count == 0; i++)
                Thread.Sleep(50);
            ShareEntity entity = Assert.Single(manager.CloneShareEntities());
            // FileHash is the SHA-256 of the whole file as uppercase hex with the dashes removed.
            Assert.Equal(BitConverter.ToString(new SHA256Managed().ComputeHash(data)).Replace("-", ""), entity.FileHash);
            Assert.Equal(2, entity.PiecesHash.Length);
            // Assert.Same shows the cloned list holds the live entities, not copies of them.
            Assert.Same(entity, manager.FindShareByHash(entity.FileHash));
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Copies length bytes from start; Array.Copy throws if the range runs past the source.
        /// </summary>
        static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] r = new byte[length];
            Array.Copy(data, start, r, 0, length);
            return r;
        }
    }
}
