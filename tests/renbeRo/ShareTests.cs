/*
 * Runs SharePublisher without a network. It builds shares from a folder and answers MSearch
 * messages through a FakeConnection. Incoming MPublish answers are merged into PublishInformation
 * results, and the results are reported to an observer. The private shareManager is read by
 * reflection, and WaitForShares polls because the files are hashed in the background.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.SharePublish;
using Xunit;

namespace Tests.renbeRo
{
    [Collection("renbeRoConfig")]
    public class ShareTests
    {
        class Observer : ISharePublishObserver
        {
            /// <summary>
            /// Holds the last list passed to the observer, replaced on each change.
            /// </summary>
            internal List<PublishInformation> Results;
            public void OnShareEntityUpdated(List<ShareEntity> shares) { }
            public void OnReceivePublishChanged(List<PublishInformation> pubInfos) { Results = pubInfos; }
        }

        static void WaitForShares(ShareManager manager, int count)
        {
            // Polls up to 200 times 50 ms, about 10 s, then asserts the exact count, so extra
            // shares fail too.
            for (int i = 0; i < 200 && manager.CloneShareEntities().Count < count; i++)
                Thread.Sleep(50);
            Assert.Equal(count, manager.CloneShareEntities().Count);
        }

        [Fact]
        public void SearchAnswersMatchingSharesAndTheResultsListThemUntilRemovedOrCleared()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "share-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share");
            Directory.CreateDirectory(share);
            File.WriteAllBytes(Path.Combine(share, "Go Board Notes.txt"), new byte[3000]);
            File.WriteAllBytes(Path.Combine(share, "other.bin"), new byte[] { 1, 2, 3 });
            // The peer service must exist first; the publisher stamps its answers with that
            // service's InstanceID.
            using (ActivePeerService peers = Processors.PeerService())
            using (SharePublisher publisher = new SharePublisher(share, Path.Combine(root, "down"), new FakeGate()))
            {
                ShareManager manager = (ShareManager)typeof(SharePublisher)
                    .GetField("shareManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(publisher);
                WaitForShares(manager, 2);
                ShareEntity notes = manager.CloneShareEntities().Find(s => s.EntityInfo.Name.StartsWith("Go"));
                // The cloned list holds the live entities, so these keywords and comments reach
                // the search.
                notes.Keywords = "weiqi joseki";
                notes.Comments = "from the club";

                FakeConnection asker = new FakeConnection("10.77.0.2", 6200);
                // Runs one search synchronously and drains every reply from the asking connection
                // as an MPublish.
                Func<SearchPoint, string, List<MPublish>> search = (point, keywords) =>
                {
                    Processors.Process(publisher, new MSearch { Point = point, KeyWords = keywords, Connection = asker });
                    List<MPublish> found = new List<MPublish>();
                    while (asker.Sent.Count > 0)
                        found.Add((MPublish)asker.Sent.Dequeue());
                    return found;
                };
                // Every word must match the file name, in any case and any order; "board chess"
                // then fails on "chess".
                MPublish hit = Assert.Single(search(SearchPoint.FileName, "board GO"));
                Assert.Equal(new object[] { "Go Board Notes.txt", 3000L, notes.FileHash, PublishType.ByFileSearching, peers.MyPeerInfo.InstanceID },
                    new object[] { hit.Name, hit.Size, hit.FileHash, hit.Type, hit.PeerID });
                Assert.Empty(search(SearchPoint.FileName, "board chess"));
                // Keywords are searched only under StreamKeywords and comments only under
                // StreamComment; the flags can be combined with |.
                Assert.Empty(search(SearchPoint.FileName, "weiqi"));
                Assert.Single(search(SearchPoint.StreamKeywords, "JOSEKI"));
                Assert.Empty(search(SearchPoint.StreamKeywords, "club"));
                Assert.Single(search(SearchPoint.FileName | SearchPoint.StreamComment, "club"));

                // A file added to the shares is found by the next search.
                string added = Path.Combine(root, "Added Game.sgf");
                File.WriteAllText(added, "(;GM[1])");
                // The file is copied into the share folder, and a third entity appears once it is
                // hashed.
                Assert.True(manager.AddShareFile(added));
                WaitForShares(manager, 3);
                MPublish other = Assert.Single(search(SearchPoint.FileName, "game"));

                // Answers from two peers for one file make one result with both places; another file is another result.
                Observer observer = new Observer();
                manager.AddObserver(observer);
                // The search answer is fed back as an incoming answer; the same object is sent
                // again with another PeerID and connection.
                hit.Connection = new FakeConnection("10.77.0.1", 6200);
                Processors.Process(publisher, hit);
                hit.PeerID = "P3";
                hit.Connection = new FakeConnection("10.77.0.3", 6200);
                Processors.Process(publisher, hit);
                other.Connection = hit.Connection;
                Processors.Process(publisher, other);
                // The two answers for one file merge into one result, and the other file makes a
                // second result.
                Assert.Equal(2, observer.Results.Count);
                // A result's ID is derived from the file hash and the piece length.
                PublishInformation result = manager.FindPublishInformation(Dalrarel.renbeRo.Tools.Hash.GetPublishID(hit.FileHash, hit.PieceLength));
                Assert.Equal(3000L, result.Publish.Size);
                // The peers appear in the order their answers arrived, each with its connection's
                // address.
                Assert.Equal(new[] { "10.77.0.1", "10.77.0.3" }, result.Peers.ConvertAll(p => p.IP));

                manager.RemovePublish(result.PublishID);
                // Removing one result notifies the observer with the list that remains.
                Assert.Equal("Added Game.sgf", Assert.Single(observer.Results).Publish.Name);
                // Every result here came from a file search, so clearing that type leaves nothing.
                manager.ClearPublish(PublishType.ByFileSearching);
                Assert.Empty(observer.Results);
            }
            // Runs after the using block has disposed both services.
            Directory.Delete(root, true);
        }
    }
}
