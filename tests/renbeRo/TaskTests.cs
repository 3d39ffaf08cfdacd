using System;
using System.IO;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Xunit;

using Task = Dalrarel.renbeRo.Core.Tasks.Task;

namespace Tests.renbeRo
{
    [Collection("renbeRoConfig")]
    public class TaskTests
    {
        /// <summary>Hands the first message to the service, then what it answers, until none is left or stop says so.</summary>
        static void Pump(TransferService service, Message first, Func<bool> stop)
        {
            FakeConnection conn = new FakeConnection("10.77.0.1", 6200);
            first.Connection = conn;
            Processors.Process(service, first);
            while (conn.Sent.Count > 0 && !stop())
                Processors.Process(service, conn.Sent.Dequeue());
        }

        [Fact]
        public void DownloadOfASharedFileSurvivesSaveAndLoadAndLandsInTheShareFolder()
        {
            string root = Path.Combine(RenbeRoTestHome.ConfigHome, "task-" + Guid.NewGuid().ToString("N"));
            string share = Path.Combine(root, "share");
            Directory.CreateDirectory(share);
            byte[] data = new byte[ShareEntity.DEFAULT_PIECE_LENGTH + 100000];
            new Random(4).NextBytes(data);
            File.WriteAllBytes(Path.Combine(share, "source.bin"), data);
            using (renbeRoConfig config = new renbeRoConfig())
            {
                config.ShareFolder = share;
            }
            Task.DownloadFolder = Path.Combine(root, "down");
            ShareManager manager = new ShareManager(null, share);
            for (int i = 0; i < 200 && manager.CloneShareEntities().Count == 0; i++)
                System.Threading.Thread.Sleep(50);
            ShareEntity se = Assert.Single(manager.CloneShareEntities());

            using (TransferService service = new TransferService(new FakeGate(), 10, 10))
            {
                manager.AddObserver(Uploader.TheUploader);
                MPublish pub = new MPublish
                {
                    Name = "copy.bin", FileHash = se.FileHash, Size = data.Length, PieceLength = se.PieceLength,
                    PiecesHash = se.PiecesHash, Description = "d", PeerID = "P1", PeerUDP = 6200, PeerTCP = 6201,
                };
                PublishInformation info = new PublishInformation(new PeerInfo("P1") { IP = "10.77.0.1", UDPPort = 6200 }, pub);

                // A deleted task leaves the list and its .task file.
                Task task = service.FindTask(service.AddNewTask(info));
                service.SaveTasks();
                Assert.True(File.Exists(task.TaskFilename));
                service.DeleteTask(task.FileHash, true);
                Assert.Empty(service.CopyTasks());
                Assert.False(File.Exists(task.TaskFilename));

                // The partner's answer starts the download; stop when the first piece is on disk.
                task = service.FindTask(service.AddNewTask(info));
                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => File.Exists(task.TempDownloadFile));
                Assert.InRange(task.Finished, 100000, data.Length - 1);
                Assert.Equal(TaskStatus.Transfering, task.Status);

                // Saved and loaded again (a broken .task file beside it is skipped), it keeps the finished piece.
                service.SaveTasks();
                string broken = Path.Combine(Path.GetDirectoryName(task.TaskFilename), "broken.task");
                File.WriteAllText(broken, "<renbeRoTask/>");
                service.LoadTasks();
                File.Delete(broken);
                Task loaded = Assert.Single(service.CopyTasks());
                Assert.NotSame(task, loaded);
                Assert.Equal(new object[] { task.TaskID, "copy.bin", se.FileHash, (long)data.Length, se.PieceLength, "d", TaskPriviledge.Normal, 100000L },
                    new object[] { loaded.TaskID, loaded.FileName, loaded.FileHash, loaded.FileSize, loaded.PieceSize, loaded.Description, loaded.Priviledge, loaded.Finished });
                Assert.Equal(se.PiecesHash, loaded.GetPiecesHash());

                Pump(service, new MPartner { FileHash = se.FileHash, PeerID = "P1" }, () => false);
                Assert.Equal(TaskStatus.Completed, loaded.Status);
                Assert.Equal(data.LongLength, loaded.Finished);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(share, "copy.bin")));
                Assert.False(File.Exists(loaded.TaskFilename));
            }
            Directory.Delete(root, true);
        }
    }
}
