using System;
using System.Collections.Generic;
using System.IO;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.Tasks
{
    /// <summary>
    /// 内存中的一个数据块：下载时按段(snippet)请求和拼接，完成后用HASH校验；上传时整块从磁盘读入
    /// </summary>
    class Piece
    {
        /// <summary>
        /// 一段的字节数，一个MSnippet放进一个MagicUDP数据块
        /// </summary>
        internal const int SNIPPET_SIZE = 2048;
        /// <summary>
        /// 每块同时等待回应的请求数：回应一起到达时不能超出对方UDP的接收缓冲区
        /// </summary>
        internal const int MAX_PENDING_SNIPPETS = 8;
        /// <summary>
        /// 请求后多少秒没收到就重新请求
        /// </summary>
        const int RESEND_SECONDS = 2;
        const int NOT_REQUESTED = int.MinValue;

        byte[] data;
        int[] requestTimes;
        bool[] received;

        /// <summary>
        /// 待下载的块
        /// </summary>
        internal Piece(int taskID, string pieceHash, int pieceID, int length)
        {
            TaskID = taskID;
            PieceHash = pieceHash;
            PieceID = pieceID;
            Length = length;
            data = new byte[length];
            int count = (length + SNIPPET_SIZE - 1) / SNIPPET_SIZE;
            requestTimes = new int[count];
            received = new bool[count];
            for (int i = 0; i < count; i++)
            {
                requestTimes[i] = NOT_REQUESTED;
            }
            DownloadStartTime = LastAccessTime = GT.TickCountInSecond;
        }

        /// <summary>
        /// 已经完整的块(从磁盘读入的)
        /// </summary>
        internal Piece(string pieceHash, byte[] pieceData)
        {
            PieceHash = pieceHash;
            PieceID = -1;
            data = pieceData;
            Length = pieceData.Length;
            requestTimes = new int[0];
            received = new bool[0];
            IsComplete = true;
            DownloadStartTime = LastAccessTime = GT.TickCountInSecond;
        }

        internal int TaskID { get; private set; }
        internal string PieceHash { get; private set; }
        internal int PieceID { get; private set; }
        internal int Length { get; private set; }
        internal int DownloadStartTime { get; private set; }
        internal int LastAccessTime { get; set; }
        /// <summary>
        /// 对方不再需要，上传缓冲区可以释放
        /// </summary>
        internal bool IsFreeable { get; set; }
        internal bool IsComplete { get; private set; }
        /// <summary>
        /// 已经收到的字节数
        /// </summary>
        internal int ReceivedBytes { get; private set; }

        /// <summary>
        /// 下一个要请求的段：先是没请求过的，再是请求后过了RESEND_SECONDS还没收到的；
        /// 没有或者等待回应的已经有MAX_PENDING_SNIPPETS个时返回null
        /// </summary>
        internal MRequestSnippet GetNextSnippet()
        {
            lock (this)
            {
                if (IsComplete || data == null)
                {
                    return null;
                }
                int now = GT.TickCountInSecond;
                int pending = 0;
                for (int i = 0; i < requestTimes.Length; i++)
                {
                    if (!received[i] && requestTimes[i] != NOT_REQUESTED && now - requestTimes[i] < RESEND_SECONDS)
                    {
                        pending++;
                    }
                }
                if (pending >= MAX_PENDING_SNIPPETS)
                {
                    return null;
                }
                int index = Array.IndexOf(requestTimes, NOT_REQUESTED);
                if (index < 0)
                {
                    int oldest = int.MaxValue;
                    for (int i = 0; i < requestTimes.Length; i++)
                    {
                        if (!received[i] && now - requestTimes[i] >= RESEND_SECONDS && requestTimes[i] < oldest)
                        {
                            oldest = requestTimes[i];
                            index = i;
                        }
                    }
                    if (index < 0)
                    {
                        return null;
                    }
                }
                requestTimes[index] = now;
                int start = index * SNIPPET_SIZE;
                return new MRequestSnippet
                {
                    PieceHash = PieceHash,
                    PieceID = PieceID,
                    TaskID = TaskID,
                    Start = start,
                    Length = Math.Min(SNIPPET_SIZE, Length - start)
                };
            }
        }

        /// <summary>
        /// 放入一段数据，整块收齐且HASH正确时返回true；HASH不对时整块重新下载
        /// </summary>
        internal bool PutBytes(byte[] bytes, int start)
        {
            lock (this)
            {
                if (IsComplete || data == null || bytes == null || start < 0 || start % SNIPPET_SIZE != 0)
                {
                    return false;
                }
                int index = start / SNIPPET_SIZE;
                if (index >= received.Length || bytes.Length != Math.Min(SNIPPET_SIZE, Length - start) || received[index])
                {
                    return false;
                }
                Array.Copy(bytes, 0, data, start, bytes.Length);
                received[index] = true;
                ReceivedBytes += bytes.Length;
                if (ReceivedBytes < Length)
                {
                    return false;
                }
                if (Hash.ComputePieceHash(data) != PieceHash)
                {
                    RenbeRoLog.Log(Module.TransferTasks, LogType.Error, string.Format("数据块{0}校验失败，重新下载", PieceID));
                    ReceivedBytes = 0;
                    for (int i = 0; i < received.Length; i++)
                    {
                        received[i] = false;
                        requestTimes[i] = NOT_REQUESTED;
                    }
                    return false;
                }
                IsComplete = true;
                return true;
            }
        }

        /// <summary>
        /// 取出一段数据(超出块的部分截掉)
        /// </summary>
        internal byte[] GetBytes(int start, int length)
        {
            byte[] d = data;
            if (d == null || start < 0 || start >= d.Length || length <= 0)
            {
                return new byte[0];
            }
            length = Math.Min(length, d.Length - start);
            byte[] result = new byte[length];
            Array.Copy(d, start, result, 0, length);
            return result;
        }

        internal byte[] Data
        {
            get { return data; }
        }

        /// <summary>
        /// 放弃下载，释放内存
        /// </summary>
        internal void Suspend()
        {
            lock (this)
            {
                if (!IsComplete)
                {
                    data = null;
                }
            }
        }
    }

    /// <summary>
    /// 任务中一个数据块的标志
    /// </summary>
    class PieceTag
    {
        internal int PieceID { get; set; }
        internal string PieceHash { get; set; }
        internal PieceStatus Status { get; set; }
    }

    /// <summary>
    /// 传输伙伴：有同一文件数据的节点
    /// </summary>
    class Partner
    {
        List<int> readyPieces = new List<int>();

        internal Partner(Peer peer)
        {
            Peer = peer;
        }

        internal Peer Peer { get; private set; }

        /// <summary>
        /// 伙伴说它有这个块
        /// </summary>
        internal void AddReadyPiece(int pieceID)
        {
            lock (readyPieces)
            {
                if (!readyPieces.Contains(pieceID))
                {
                    readyPieces.Add(pieceID);
                }
            }
        }

        /// <summary>
        /// 从伙伴有的块中随机选一个还空着的，没有时返回-1
        /// </summary>
        internal int GetNextDownloadPiece(List<int> emptyPieceIDs)
        {
            List<int> candidates = new List<int>();
            lock (readyPieces)
            {
                foreach (int id in emptyPieceIDs)
                {
                    if (readyPieces.Contains(id))
                    {
                        candidates.Add(id);
                    }
                }
            }
            return candidates.Count == 0 ? -1 : candidates[RandomHelper.Next(candidates.Count)];
        }
    }

    /// <summary>
    /// 数据块的磁盘读写
    /// </summary>
    static class PieceDiskIO
    {
        /// <summary>
        /// 从共享文件读入一个块，文件已变(HASH不对)或读不到时返回null
        /// </summary>
        internal static Piece LoadPiece(UploadPieceInfo info)
        {
            try
            {
                byte[] buffer = new byte[info.Length];
                using (FileStream fs = new FileStream(info.Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Position = info.Start;
                    int read = 0;
                    while (read < buffer.Length)
                    {
                        int n = fs.Read(buffer, read, buffer.Length - read);
                        if (n <= 0)
                        {
                            return null;
                        }
                        read += n;
                    }
                }
                if (Hash.ComputePieceHash(buffer) != info.PieceHash)
                {
                    return null;
                }
                return new Piece(info.PieceHash, buffer);
            }
            catch (Exception ex)
            {
                RenbeRoLog.Log(Module.TransferTasks, LogType.Error, ex);
                return null;
            }
        }

        /// <summary>
        /// 把下载完的块写到临时文件的offset处
        /// </summary>
        internal static void SavePiece(Piece piece, string filename, long offset)
        {
            using (FileStream fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            {
                fs.Position = offset;
                fs.Write(piece.Data, 0, piece.Length);
            }
        }
    }
}
