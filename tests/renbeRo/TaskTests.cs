/*
 * Drives TransferService through whole downloads within one process. ShareFile shares a file
 * through ShareManager and waits for its piece hashes. A publish message built from those hashes
 * becomes a task. Pump then feeds every message the service sends back into the same service
 * through a FakeConnection, so requests and answers loop without a network. The tests share the
 * static Task.DownloadFolder and the configured share folder, so each test sets what it needs and
 * deletes its own root. The tests cover task save and load, the move into the share folder on
 * completion, the logged error when that move fails, and writes past a two-gigabyte offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Dalrarel.renbeRo.Tools;
using Xunit;

using Task = Dalrarel.renbeRo.Core.Tasks.Task;

namespace Tests.renbeRo
{
    /// <summary>
    /// Sharing the renbeRoConfig collection makes xUnit run these tests one after another with the
    /// other config-writing tests, never in parallel with them.
    /// </summary>
    [Collection("renbeRoConfig")]
    public class TaskTests
    {
        /// <summary>Hands the first message to the service, then what it answers, until none is left or stop says so.</summary>
        static void Pump(TransferService service, Message first, Func<bool> stop)
        {
            // The first message and every later one carry this single connection, so whatever the
            // service sends to the peer is queued in its Sent list and read back here.
            FakeConnection conn = new FakeConnection("10.77.0.1", 6200);
            first.Connection = conn;
            // Each Process call may enqueue further messages on conn.Sent; the loop takes them
            // first in, first out.
            Processors.Process(service, first);
            // stop is checked before each further message, so the pump can halt midway with
            // messages still queued, as the first test does once the temp file exists.
            while (conn.Sent.Count > 0 && !stop())
                Processors.Process(service, conn.Sent.Dequeue());
        }

        /// <summary>Shares data as source.bin in root/share, the configured share folder, and waits for its hashes.</summary>
        static ShareManager ShareFile(string root, byte[] data, out ShareEntity se)
        {
            string share = Path.Combine(root, "share");
            // The file is in place before the ShareManager is built on this folder, and the loop
            // below waits for it to show up as an entity.
            Directory.CreateDirectory(share);
            File.WriteAllBytes(Path.Combine(share, "source.bin"), data);
            // The value is set inside a using block, as everywhere in these tests, so later
            // renbeRoConfig objects read the new share folder.
            using (renbeRoConfig config = new renbeRoConfig())
            {
                config.ShareFolder = share;
            }
            // DownloadFolder is static, so this setting stays in force for every later test in the
            // collection until one changes it.
            Task.DownloadFolder = Path.Combine(root, "down");
            ShareManager manager = new ShareManager(null, share);
            // The entity appears only once its hashes exist: poll every 50 ms for at most 200
            // rounds, about 10 seconds.
            for (int i = 0; i < 200 && manager.CloneShareEntities().Count == 0; i++)
                System.Threading.Thread.Sleep(50);
            // Assert.Single fails if nothing appeared within the wait or if more than one file is
            // shared.
            se = Assert.Single(manager.CloneShareEntities());
            return manager;
        }

        [Fact]
        public void DownloadOfASharedFileSurvivesSaveAndLoadAndLandsInTheShareFolder()
        {
            // Each test works under a fresh root inside the test config home, named by a new GUID,
            // and deletes that root at the end.
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "task-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share");
            // One default piece plus 100000 bytes gives two pieces at the default length, the last
            // 100000 bytes long. The asserts below expect that short piece to be the first one
            // finished.
            byte[] data = new byte[ShareEntity.DEFAULT_PIECE_LENGTH + 100000];
            // A fixed seed keeps the content the same on every run.
            new Random(4).NextBytes(data);
            ShareEntity se;
            ShareManager manager = ShareFile(root, data, out se);

            // The using block disposes the service before Directory.Delete removes root.
            using (TransferService service = new TransferService(new FakeGate(), 10, 10))
            {
                // Registers the uploader with the share manager, so the side that answers piece
                // requests learns of the shared entity.
                manager.AddObserver(Uploader.TheUploader);
                // The publish copies the shared entity's hash, piece length and piece hashes, but
                // gives the file a new name, copy.bin. The finished download can then land beside
                // source.bin.
                MPublish pub = new MPublish
                {
                    Name = "copy.bin", FileHash = se.FileHash, Size = data.Length, PieceLength = se.PieceLength,
                    PiecesHash = se.PiecesHash, Description = "d", PeerID = "P1", PeerUDP = 6200, PeerTCP = 6201,
                };
                // The peer's UDP port matches the FakeConnection port that Pump uses.
                PublishInformation info = new PublishInformation(new PeerInfo("P1") { IP = "10.77.0.1", UDPPort = 6200 }, pub);

                // A deleted task leaves the list and its .task file.
                Task task = service.FindTask(service.AddNewTask(info));
                // Saving first makes sure a .task file exists for the delete to remove.
                service.SaveTasks();
                Assert.True(File.Exists(task.TaskFilename));
                service.DeleteTask(task.FileHash, true);
                Assert.Empty(service.CopyTasks());
                Assert.False(File.Exists(task.TaskFilename));

                // The partner's answer starts the download; stop when the first piece is on disk.
                task = service.FindTask(service.AddNewTask(info));
                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => File.Exists(task.TempDownloadFile));
                // Finished counts bytes. It is at least the 100000-byte short piece and below the
                // full size, so the download is only partly done.
                Assert.InRange(task.Finished, 100000, data.Length - 1);
                Assert.Equal(TaskStatus.Transfering, task.Status);

                // Saved and loaded again (a broken .task file beside it is skipped), it keeps the finished piece.
                service.SaveTasks();
                // The broken file sits in the same folder as the real .task file so LoadTasks
                // meets it. It is deleted right after so it cannot affect later loads.
                string broken = Path.Combine(Path.GetDirectoryName(task.TaskFilename), "broken.task");
                File.WriteAllText(broken, "<renbeRoTask/>");
                service.LoadTasks();
                File.Delete(broken);
                // NotSame shows that the single task after loading is a new object rebuilt from
                // disk, not the one held before.
                Task loaded = Assert.Single(service.CopyTasks());
                Assert.NotSame(task, loaded);
                // The fields are compared as arrays so one assert shows them all. Finished is
                // exactly 100000, the short piece, which shows the finished-piece record survived
                // the round trip.
                Assert.Equal(new object[] { task.TaskID, "copy.bin", se.FileHash, (long)data.Length, se.PieceLength, "d", TaskPriviledge.Normal, 100000L },
                    new object[] { loaded.TaskID, loaded.FileName, loaded.FileHash, loaded.FileSize, loaded.PieceSize, loaded.Description, loaded.Priviledge, loaded.Finished });
                // The piece hashes are restored too, in order.
                Assert.Equal(se.PiecesHash, loaded.GetPiecesHash());

                // A second partner message, pumped until nothing is left to send, fetches the
                // remaining piece.
                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => false);
                Assert.Equal(TaskStatus.Completed, loaded.Status);
                Assert.Equal(data.LongLength, loaded.Finished);
                // On completion the file is moved under its task name into the share folder, and
                // its .task file is removed.
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(share, "copy.bin")));
                Assert.False(File.Exists(loaded.TaskFilename));
            }
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Records every event the service reports, in order, so a test can check which events were
        /// announced.
        /// </summary>
        class Observer : ITaskObserver
        {
            internal readonly List<TaskEvent> Events = new List<TaskEvent>();
            public void OnTaskStatusChanged(List<Task> tasks, Task task, TaskEvent tEvent) { Events.Add(tEvent); }
        }

        [Fact]
        public void RepeatedPiecesAllLandAndADownloadThatCannotBeMovedIsNotReportedCompleted()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "task-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share");
            // Two default pieces plus a 100-byte tail gives three pieces at the default length.
            byte[] data = new byte[2 * ShareEntity.DEFAULT_PIECE_LENGTH + 100];
            new Random(20).NextBytes(data);
            Array.Copy(data, 0, data, ShareEntity.DEFAULT_PIECE_LENGTH, ShareEntity.DEFAULT_PIECE_LENGTH);   // pieces 0 and 1 alike
            ShareEntity se;
            ShareManager manager = ShareFile(root, data, out se);

            using (TransferService service = new TransferService(new FakeGate(), 10, 10))
            {
                manager.AddObserver(Uploader.TheUploader);
                MPublish pub = new MPublish
                {
                    Name = "copy.bin", FileHash = se.FileHash, Size = data.Length, PieceLength = se.PieceLength,
                    PiecesHash = se.PiecesHash, PeerID = "P1", PeerUDP = 6200, PeerTCP = 6201,
                };
                PublishInformation info = new PublishInformation(new PeerInfo("P1") { IP = "10.77.0.1", UDPPort = 6200 }, pub);
                Task task = service.FindTask(service.AddNewTask(info));
                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => false);
                Assert.Equal(TaskStatus.Completed, task.Status);
                // Pieces 0 and 1 share one hash, so comparing the whole file checks that the
                // repeated data landed at both offsets, not at one only.
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(share, "copy.bin")));

                // The share folder is gone when the same download finishes again: it stays in its temp file,
                // the error is logged and no completion is announced.
                service.DeleteTask(se.FileHash, true);
                // The new share folder is a path under root that is never created, so moving the
                // finished file there cannot succeed.
                using (renbeRoConfig config = new renbeRoConfig())
                    config.ShareFolder = Path.Combine(root, "gone");
                Observer observer = new Observer();
                // Hooked only now, so the first download's events are not recorded.
                service.HookObserver(observer);
                // Drains log entries left by earlier steps and tests, so the check below sees only
                // this download's entries.
                while (RenbeRoLog.Fetch() != null) { }
                task = service.FindTask(service.AddNewTask(info));
                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => false);
                Assert.DoesNotContain(TaskEvent.TaskCompleted, observer.Events);
                Assert.Equal(data, File.ReadAllBytes(task.TempDownloadFile));
                List<LogEntity> logs = new List<LogEntity>();
                for (LogEntity log = RenbeRoLog.Fetch(); log != null; log = RenbeRoLog.Fetch())
                    logs.Add(log);
                // Any Error entry from the TransferTasks module passes; its text is not checked.
                Assert.Contains(logs, l => l.Type == LogType.Error && l.Module == Module.TransferTasks);
                // Deleting with true removes the task and its .task file before the configuration
                // is restored.
                service.DeleteTask(se.FileHash, true);
            }
            // The configuration outlives this test, so the share folder is set back for later
            // tests.
            using (renbeRoConfig config = new renbeRoConfig())
                config.ShareFolder = share;
            Directory.Delete(root, true);
        }

        [Fact]
        public void APieceBeyondTwoGigabytesIsWrittenAtItsOwnOffset()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "task-" + Guid.NewGuid().ToString("N"));
            // Set directly because this test builds no shared file through ShareFile.
            Task.DownloadFolder = Path.Combine(root, "down");
            byte[] last = new byte[1000];
            new Random(12).NextBytes(last);
            // There are 2049 pieces: 2048 full ones put the last piece at 2048 times the default
            // length, past two gigabytes. The first 2048 hashes are plain labels that are never
            // fetched.
            string[] hashes = new string[2049];
            for (int i = 0; i < 2048; i++)
                hashes[i] = "PIECE" + i;
            // Only the last piece carries the hash of real data, the data this test sends.
            hashes[2048] = Hash.ComputePieceHash(last);
            // Computed in long: past two gigabytes the product would overflow an int.
            long offset = 2048L * ShareEntity.DEFAULT_PIECE_LENGTH;
            // A ShareManager on a share folder under root is built only for its side effects; the
            // object is not kept.
            new ShareManager(null, Path.Combine(root, "share"));
            using (TransferService service = new TransferService(new FakeGate(), 10, 10))
            {
                MPublish pub = new MPublish
                {
                    Name = "big.bin", FileHash = "BIG", Size = offset + last.Length, PieceLength = ShareEntity.DEFAULT_PIECE_LENGTH,
                    PiecesHash = hashes, PeerID = "P1", PeerUDP = 6200, PeerTCP = 6201,
                };
                Task task = service.FindTask(service.AddNewTask(new PublishInformation(new PeerInfo("P1") { IP = "10.77.0.1", UDPPort = 6200 }, pub)));
                FakeConnection conn = new FakeConnection("10.77.0.1", 6200);
                // Reports the last piece as ready on the peer; the service answers with a request
                // for it, and that request is the next message sent.
                Processors.Process(service, new MPieceStatus { PieceHash = hashes[2048], Status = PieceStatus.Ready, TaskID = task.TaskID, Connection = conn });
                // The cast throws if the service's first message is of another type.
                MRequestSnippet request = (MRequestSnippet)conn.Sent.Dequeue();
                // One snippet at Start 0 carries the whole 1000-byte piece.
                Processors.Process(service, new MSnippet { PieceHash = request.PieceHash, PieceID = request.PieceID, TaskID = task.TaskID, Start = 0, Data = last, Connection = conn });
                using (FileStream fs = File.OpenRead(task.TempDownloadFile))
                {
                    // The temp file already has the full published size, even though only the last
                    // piece is written.
                    Assert.Equal(pub.Size, fs.Length);
                    byte[] written = new byte[last.Length];
                    // Reads back at the large offset, where the piece's bytes must sit.
                    fs.Position = offset;
                    Assert.Equal(last.Length, fs.Read(written, 0, written.Length));
                    Assert.Equal(last, written);
                }
                service.DeleteTask("BIG", true);
            }
            Directory.Delete(root, true);
        }
    }
}
