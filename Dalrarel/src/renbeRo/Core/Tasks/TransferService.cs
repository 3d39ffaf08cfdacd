/*
 * Handles the data-transfer channel: it routes partner, piece-status, snippet and unload messages
 * to download tasks or to the Uploader, and it drives every task on each clock message. Tasks live
 * in a dictionary keyed by file hash, guarded by locking the dictionary itself, and are loaded
 * from and saved to *.task files in the application-data folder. Every add, remove or completion
 * is sent to registered observers together with a snapshot of all tasks. A finished download is
 * moved from its temp file into the configured share folder, but only when the target path stays
 * inside that folder.
 */
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Tools;
using Dalrarel.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.SystemMessages;

namespace Dalrarel.renbeRo.Core.Tasks
{
    class TransferService : MessageProcessor
    {
        Uploader uploader;
        int recvBufferBytes;
        string taskFileFolder;
        /// <summary>
        /// Keyed by the task's FileHash and locked on itself, because message handling, CheckTasks
        /// and callers on other threads all use it.
        /// </summary>
        Dictionary<string, Task> tasks = new Dictionary<string, Task>();
        List<ITaskObserver> observers = new List<ITaskObserver>();

        /// <summary>
        /// The receive buffer is clamped and the Uploader created before LoadTasks runs. The static
        /// TheTransferService is set only after loading finishes.
        /// </summary>
        internal TransferService(RenbeRoGate gate, int recvBufferMBytes, int sendBufferMBytes) : base(gate, Channel.DataTransfer)
        {
            logModule = Module.TransferTasks;
            ReceiveBufferMB = recvBufferMBytes;
            // This folder is where LoadTasks looks for *.task files and where AddNewTask creates
            // new tasks.
            taskFileFolder = GT.SpecialFolderFile(Environment.SpecialFolder.ApplicationData, Constants.APPLICATION_FOLDER);
            uploader = new Uploader(this, sendBufferMBytes);
            // The observer list is still empty here, so the TaskAdded events raised while loading
            // reach no one; HookObserver later sends TasksLoaded instead.
            LoadTasks();
            TheTransferService = this;
        }

        protected override void ProcessMessage(Message message)
        {
            switch (message.ID)
            {
                case MessageID.SYS_Clock:
                    // Every clock tick lets each task check its download. Every 300th second also
                    // forces a garbage collection.
                    int tickSec = ((MClock)message).TickSecond;
                    CheckTasks(tickSec);
                    if (tickSec % 300 == 0)
                    {
                        GC.Collect();
                    }
                    break;
                case MessageID.DT_PARTNER:
                    MPartner pnm = message as MPartner;
                    if (pnm != null)
                    {
                        // A partner message goes to our own download task for that hash. If there
                        // is none but we share the file, we answer with our swap list and Hops set
                        // to 0.
                        Task task = FindTask(pnm.FileHash);
                        if (task != null)
                        {
                            task.ProcessPartnerMessage(pnm);
                        }
                        else
                        {
                            ShareEntity se = ShareManager.TheShareManager.FindShareByHash(pnm.FileHash);
                            if (se != null)
                            {
                                SendMessageOut(pnm.Connection,
                                    new MPartner(pnm.FileHash, PeersHelper.CreateSwapMessage()) { Hops = 0 });
                            }
                        }
                    }
                    break;
                case MessageID.DT_CHECK_PIECE:
                    MCheckPiece mcp = message as MCheckPiece;
                    if (mcp != null)
                    {
                        // The Uploader answers with a Ready status for each listed piece it can
                        // serve. Nothing is sent for pieces it lacks.
                        uploader.HasSharePieces(mcp.Connection, mcp.PieceHashs, mcp.TaskID);
                    }
                    break;
                case MessageID.DT_PIECE_STATUS:
                    MPieceStatus mps = message as MPieceStatus;
                    if (mps != null)
                    {
                        Task task = FindTask(mps.TaskID);
                        if (task != null)
                        {
                            task.OnReceivePieceStatus(mps);
                        }
                    }
                    break;
                case MessageID.DT_REQUEST_SNIPPET:
                    MRequestSnippet mrs = message as MRequestSnippet;
                    if (mrs != null)
                    {
                        // A null snippet means the piece is unknown, could not be loaded, or has
                        // no room in the send buffer, and then no reply is sent.
                        MSnippet snippet = uploader.GetSnippet(mrs, Now);
                        if (snippet != null)
                        {
                            SendMessageOut(mrs.Connection, snippet);
                        }
                    }
                    break;
                case MessageID.DT_SNIPPET:
                    MSnippet ms = message as MSnippet;
                    if (ms != null)
                    {
                        Task task = FindTask(ms.TaskID);
                        if (task != null)
                        {
                            // OnReceive returns a Piece only once a whole piece is ready. Handing
                            // it to the Uploader lets this peer serve it from memory right away.
                            Piece piece = task.OnReceive(ms, Now);
                            if (piece != null)
                            {
                                uploader.PutReadyPiece(piece);
                            }
                        }
                    }
                    break;
                case MessageID.DT_UNLOAD_PIECE:
                    MUnloadPiece mups = message as MUnloadPiece;
                    if (mups != null)
                    {
                        // This only marks the cached piece as freeable; the next cleanup pass in
                        // the Uploader removes it.
                        uploader.CanFree(mups.PieceHash);
                    }
                    break;
                default:
                    break;
            }
        }

        internal List<Peer> GetConnectedPeers()
        {
            List<Peer> peers = new List<Peer>();
            foreach (Connection conn in renbeRoGate.GetEstablishedConnections())
            {
                peers.Add(conn.Peer);
            }
            return peers;
        }

        internal List<Connection> GetEstablishedConnections()
        {
            return renbeRoGate.GetEstablishedConnections();
        }

        internal List<PeerInfo> GetMostActivePeers(int activeSeconds)
        {
            return renbeRoGate.GetMostActivePeers(activeSeconds);
        }


        internal Connection ConnectTo(ConnectionType cType, string host, int port)
        {
            return renbeRoGate.ConnectTo(cType, host, port);
        }

        internal void TaskConnectionEstablished(Connection connection)
        {
            // The connection's Tag must hold the file hash as a string, because any other type
            // makes the cast throw. A null Tag finds no task.
            Task task = FindTask((string)connection.Tag);
            if (task != null)
            {
                task.OnPartnerConnect(connection);
            }
        }

        internal void TaskCompleted(Task task)
        {
            // Completed status keeps SaveTasks from writing this task again. DeleteTask with false
            // removes only its .task file and leaves the task in the dictionary.
            task.Status = TaskStatus.Completed;
            DeleteTask(task.FileHash, false);
            using (renbeRoConfig config = new renbeRoConfig())
            {
                string desFilename = Path.Combine(config.ShareFolder, task.FileName);
                if (IsInsideFolder(config.ShareFolder, desFilename))
                {
                    // Any existing file of the same name is deleted first, because File.Move does
                    // not overwrite.
                    if (File.Exists(desFilename))
                    {
                        File.Delete(desFilename);
                    }
                    try
                    {
                        // If the move fails, the method returns before observers get
                        // TaskCompleted.
                        File.Move(task.TempDownloadFile, desFilename);
                    }
                    catch (Exception ex)
                    {
                        // The download stays whole in its temp file and is not reported as completed.
                        RenbeRoLog.Log(Module.TransferTasks, LogType.Error, ex);
                        return;
                    }
                }
            }
            TaskChangedNotify(task, TaskEvent.TaskCompleted);
        }

        /// <summary>
        /// Both paths are made absolute, and the folder gets a trailing separator so that a sibling
        /// such as "Share2" does not match "Share". Example: folder C:\Share and name ..\a.txt give
        /// C:\a.txt, which does not start with C:\Share\, so the result is false. A null folder
        /// counts as the current directory. Any path exception returns false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(Path.Combine(folder ?? string.Empty, "."));
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds up the buffer size each task reports, under the tasks lock.
        /// </summary>
        int GetActiveBufferBytes()
        {
            int size = 0;
            lock (tasks)
            {
                foreach (Task task in tasks.Values)
                {
                    size += task.GetActiveBufferSize();
                }
            }
            return size;
        }

        /// <summary>
        /// Grants more buffer when the bytes already used plus the bytes requested stay strictly
        /// below the receive budget shifted by the task's privilege. Example: with a 20 MB budget a
        /// High task may go up to 25 MB and a Low task up to 15 MB. With the minimum 10 MB budget a
        /// VeryLow task's limit is 0, so it is never granted.
        /// </summary>
        internal bool RequireMoreBuffer(Task task, int requiredBytes)
        {
            int bufferBytes = GetActiveBufferBytes();
            int offsetMB = 0;
            switch (task.Priviledge)
            {
                case TaskPriviledge.VeryHigh:
                    offsetMB = 10;
                    break;
                case TaskPriviledge.High:
                    offsetMB = 5;
                    break;
                case TaskPriviledge.Normal:
                    offsetMB = 0;
                    break;
                case TaskPriviledge.Low:
                    offsetMB = -5;
                    break;
                case TaskPriviledge.VeryLow:
                    offsetMB = -10;
                    break;
                default:
                    break;
            }
            return bufferBytes + requiredBytes < recvBufferBytes + offsetMB * 1024 * 1024;
        }

        public override void Dispose()
        {
            // Unfinished tasks are saved before the base processor is disposed.
            SaveTasks();
            base.Dispose();
        }

        internal int ReceiveBufferMB
        {
            get
            {
                return recvBufferBytes / 1024 / 1024;
            }
            set
            {
                // The value is clamped to 10..1024 MB and stored in bytes. 1024 MB is
                // 1,073,741,824 bytes, which still fits in an int. The getter rounds down to whole
                // MB.
                recvBufferBytes = GT.EnsureRange(value, 10, 1024) * 1024 * 1024;
            }
        }

        internal void UpdateBuffer(int receiveBufferMB, int sendBufferMB)
        {
            ReceiveBufferMB = receiveBufferMB;
            // The send buffer is given to the Uploader in MB, and it applies its own 10..1024
            // clamp.
            uploader.BufferSize = sendBufferMB;
        }

        internal static TransferService TheTransferService
        {
            get;
            private set;
        }

        internal void LoadTasks()
        {
            DirectoryInfo dir = new DirectoryInfo(taskFileFolder);
            // GetFiles throws if the folder does not exist, and that exception is not caught here.
            FileInfo[] taskFiles = dir.GetFiles("*.task");
            lock (tasks)
            {
                // Loading replaces the whole task set. When two files hold the same hash, the one
                // listed first is kept and the other is skipped. A file that fails to load is
                // logged and skipped.
                tasks.Clear();
                foreach (FileInfo taskfi in taskFiles)
                {
                    try
                    {
                        Task task = new Task(this, taskfi.FullName);
                        if (tasks.ContainsKey(task.FileHash))
                        {
                            continue;
                        }
                        tasks.Add(task.FileHash, task);
                        // Notifying inside the lock is allowed because TaskChangedNotify locks
                        // tasks again on the same thread, and Monitor locks can be re-entered.
                        TaskChangedNotify(task, TaskEvent.TaskAdded);
                    }
                    catch (Exception ex)
                    {
                        RenbeRoLog.Log(Module.TransferTasks, LogType.Error, ex);
                    }
                }
            }
        }

        internal void SaveTasks()
        {
            lock (tasks)
            {
                foreach (Task task in tasks.Values)
                {
                    try
                    {
                        // Completed tasks are skipped because their .task file was already
                        // deleted. A failure on one task is logged and does not stop the others.
                        if (task.Status != TaskStatus.Completed)
                        {
                            task.Save();
                        }
                    }
                    catch (Exception x)
                    {
                        RenbeRoLog.Log(Module.TransferTasks, LogType.Error, x);
                    }
                }
            }
        }

        internal Task FindTask(string fileHash)
        {
            if (string.IsNullOrEmpty(fileHash))
            {
                return null;
            }
            // The hash is upper-cased before lookup, so a task is found here only if its key was
            // stored in upper case. A null or empty hash returns null.
            fileHash = fileHash.ToUpper();
            lock (tasks)
            {
                if (tasks.ContainsKey(fileHash))
                {
                    return tasks[fileHash];
                }
            }
            return null;
        }

        /// <summary>
        /// A linear scan that returns the first task with that ID, or null.
        /// </summary>
        internal Task FindTask(int taskID)
        {
            lock (tasks)
            {
                foreach (Task task in tasks.Values)
                {
                    if (task.TaskID == taskID)
                    {
                        return task;
                    }
                }
            }
            return null;
        }

        internal int AddNewTask(PublishInformation publishInfo)
        {
            // Adding a hash that is already present returns the existing task's ID and creates
            // nothing.
            Task task = FindTask(publishInfo.Publish.FileHash);
            if (task != null)
            {
                return task.TaskID;
            }
            lock (tasks)
            {
                task = new Task(this, publishInfo, taskFileFolder);
                tasks.Add(task.FileHash, task);
            }
            TaskChangedNotify(task, TaskEvent.TaskAdded);
            return task.TaskID;
        }

        internal List<Task> CopyTasks()
        {
            List<Task> lst;
            lock (tasks)
            {
                // The snapshot lets callers, and observers, go through tasks without holding the
                // lock.
                lst = new List<Task>(tasks.Values);
            }
            return lst;
        }

        /// <summary>
        /// With removeFromList false, the task stays in memory and only its .task file is deleted.
        /// The result is true only when File.Delete did not throw. Observers get TaskRemoved either
        /// way.
        /// </summary>
        internal bool DeleteTask(string fileHash, bool removeFromList)
        {
            bool ret = false;
            Task task = FindTask(fileHash);
            if (task != null)
            {
                if (removeFromList)
                {
                    lock (tasks)
                    {
                        tasks.Remove(fileHash);
                    }
                }
                try
                {
                    File.Delete(task.TaskFilename);
                    ret = true;
                }
                catch { }
                TaskChangedNotify(task, TaskEvent.TaskRemoved);
            }
            return ret;
        }

        internal void CheckTasks(int tickSecond)
        {
            // The lock is held while every task runs CheckDownload, so task adds, finds and
            // deletes wait until the pass ends.
            lock (tasks)
            {
                foreach (Task task in tasks.Values)
                {
                    task.CheckDownload(tickSecond);
                }
            }
        }
        
        internal void HookObserver(ITaskObserver observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }
            // A null task with TasksLoaded gives a new observer the full current list right after
            // it subscribes.
            TaskChangedNotify(null, TaskEvent.TasksLoaded);
        }

        internal void TaskChangedNotify(Task task, TaskEvent tEvent)
        {
            // The local list hides the field. It is a snapshot taken before the observers lock,
            // and observers are called while that lock is held.
            List<Task> tasks = CopyTasks();
            lock (observers)
            {
                foreach (ITaskObserver observer in observers)
                {
                    observer.OnTaskStatusChanged(tasks, task, tEvent);
                }
            }
        }
    }
}
