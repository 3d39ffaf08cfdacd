/*
 * Serves this peer's shared pieces to other peers. allPieces is an index of every piece's file,
 * offset and length, built from share entities the ShareManager reports. hotPieces holds pieces
 * already read into memory, capped by bufferSize in bytes. HasSharePieces answers availability,
 * GetSnippet loads a piece on demand and returns a byte range of it, PutReadyPiece caches newly
 * downloaded pieces, and CanFree marks pieces that CleanFreeablePieces may later drop by idle
 * time.
 */
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Tools;
using Dalrarel.Tools;
using System;
using System.Collections.Generic;

namespace Dalrarel.renbeRo.Core.Tasks
{
    /// <summary>
    /// Where one piece lives on disk: file, byte offset and length. IsTempFile marks a location
    /// that a real share entry may replace.
    /// </summary>
    class UploadPieceInfo
    {
        internal string Filename { get; set; }
        internal string PieceHash { get; set; }
        internal long Start { get; set; }
        internal int Length { get; set; }
        internal bool IsTempFile { get; set; }
    }

    class Uploader : ISharePublishObserver
    {
        TransferService transferService;
        /// <summary>
        /// Keyed by piece hash and locked on itself.
        /// </summary>
        Dictionary<string, UploadPieceInfo> allPieces = new Dictionary<string, UploadPieceInfo>();
        //已读取到内存中等待数据传送的pieces
        Dictionary<string, Piece> hotPieces = new Dictionary<string, Piece>();
        /// <summary>
        /// In bytes. The constructor replaces this default through the clamped BufferSize setter.
        /// </summary>
        long bufferSize = 10 * 1024 * 1024;

        internal Uploader(TransferService transSvs, int bufferMB)
        {
            transferService = transSvs;
            BufferSize = bufferMB;
            ShareManager.TheShareManager.AddObserver(this);
            TheUploader = this;
        }

        #region implement ISharePublishObserver
        public void OnShareEntityUpdated(List<ShareEntity> shares)
        {
            lock(allPieces)
            {
                foreach (ShareEntity share in shares)
                {
                    int i = 0;
                    foreach (string pieceHash in share.PiecesHash)
                    {
                        // Piece i starts at i times the piece length, and the last piece is cut to
                        // the file end. Example: a 2,500,000-byte file with 1,048,576-byte pieces
                        // has a third piece starting at 2,097,152 with length 402,848. The long
                        // cast keeps large offsets from overflowing.
                        long start=(long)i * share.PieceLength;
                        int pieceLen = share.PieceLength;
                        if (start + pieceLen > share.EntityInfo.Length)
                        {
                            pieceLen = (int)(share.EntityInfo.Length - start);
                        }
                        // A known hash is moved only if it still points at a temp file. Otherwise
                        // the first share that listed it keeps it.
                        if (allPieces.ContainsKey(pieceHash))
                        {
                            UploadPieceInfo pieceInfo = allPieces[pieceHash];
                            if (pieceInfo.IsTempFile)
                            {
                                pieceInfo.IsTempFile = false;
                                pieceInfo.Filename = share.EntityInfo.FullName;
                                pieceInfo.Start = start;
                                pieceInfo.Length = pieceLen;
                            }
                        }
                        else
                        {
                            allPieces.Add(pieceHash, new UploadPieceInfo
                            {
                                Filename = share.EntityInfo.FullName,
                                PieceHash = pieceHash,
                                Start = start,
                                Length = pieceLen,
                                IsTempFile = false
                            });
                        }
                        i++;
                    }
                }
            }
        }

        public void OnReceivePublishChanged(List<PublishInformation> pubInfos)
        {
        }
        #endregion

        internal bool HasSharePieces(Connection conn, string pieceHashs, int taskID)
        {
            if (string.IsNullOrEmpty(pieceHashs))
            {
                return false;
            }
            // Hashes may be split by commas or semicolons. The result is true whenever at least
            // one hash was parsed, whether or not any was available.
            string[] aryPieceHashs = pieceHashs.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            MPieceStatus mps;
            foreach (string pieceHash in aryPieceHashs)
            {
                if (FindHotPiece(pieceHash) != null || FindUploadablePieceInfo(pieceHash) != null)
                {
                    mps = new MPieceStatus
                    {
                        PieceHash = pieceHash,
                        Status = PieceStatus.Ready,
                        TaskID = taskID
                    };
                    transferService.SendMessageOut(conn, mps);
                }
            }
            return aryPieceHashs.Length > 0;
        }

        private UploadPieceInfo FindUploadablePieceInfo(string pieceHash)
        {
            lock (allPieces)
            {
                if (allPieces.ContainsKey(pieceHash))
                {
                    return allPieces[pieceHash];
                }
            }
            return null;
        }

        private Piece FindHotPiece(string pieceHash)
        {
            lock (hotPieces)
            {
                if (hotPieces.ContainsKey(pieceHash))
                {
                    return hotPieces[pieceHash];
                }
            }
            return null;
        }

        internal void PutReadyPiece(Piece piece)
        {
            // An already cached piece is left alone. Otherwise idle pieces are cleaned with a
            // 60-second threshold, and the new piece is kept only if it then fits strictly under
            // bufferSize.
            if (FindHotPiece(piece.PieceHash) != null)
            {
                return;
            }
            int usedSize = CleanFreeablePieces(60);
            if (usedSize + piece.Length < bufferSize)
            {
                hotPieces.Add(piece.PieceHash, piece);
            }
        }

        /// <summary>
        /// Drops any piece idle longer than twice idleSeconds, and a freeable piece idle longer
        /// than idleSeconds. Example with 60: an unmarked piece idle 121 seconds goes, and a
        /// freeable one idle 61 seconds goes. The result is the byte total of the pieces kept.
        /// </summary>
        private int CleanFreeablePieces(int idleSeconds)
        {
            int usedSize = 0;
            lock (hotPieces)
            {
                List<Piece> freeableList = new List<Piece>();
                int cur = GT.TickCountInSecond;
                //清理大缓冲区中已释放及长时间没有被访问的块
                foreach (Piece piece in hotPieces.Values)
                {
                    if (cur - piece.LastAccessTime > idleSeconds*2)
                    {
                        freeableList.Add(piece);
                    }
                    else if (piece.IsFreeable && cur - piece.LastAccessTime > idleSeconds)
                    {
                        freeableList.Add(piece);
                    }
                    else
                    {
                        usedSize += piece.Length;
                    }
                }
                foreach (Piece piece in freeableList)
                {
                    hotPieces.Remove(piece.PieceHash);
                }
                GC.Collect();
            }
            return usedSize;
        }

        /// <summary>
        /// 收到data snippet request时调用。
        /// </summary>
        internal MSnippet GetSnippet(MRequestSnippet rsm, int tickSecond)
        {
            // On a cache miss, a known piece is read from disk only if it fits. When the buffer
            // looks full, pieces idle over 30 seconds (or over 60 if unmarked) are dropped first.
            Piece piece = FindHotPiece(rsm.PieceHash);
            if (piece == null)
            {
                UploadPieceInfo info = FindUploadablePieceInfo(rsm.PieceHash);
                if (info != null)
                {
                    bool canContainPiece = false;
                    int usedSize = UsedBufferSize;
                    if (usedSize + info.Length > bufferSize)
                    {
                        usedSize = CleanFreeablePieces(30);
                        canContainPiece = usedSize + info.Length < bufferSize;
                    }
                    else
                    {
                        canContainPiece = true;
                    }
                    if (canContainPiece)
                    {
                        piece = PieceDiskIO.LoadPiece(info);
                        if (piece != null)
                        {
                            hotPieces.Add(piece.PieceHash, piece);
                        }
                    }
                    RenbeRoLog.Log(Module.TransferTasks, LogType.Hint, string.Format("数据上传缓冲区大小: {0}字节", MathFormat.Format(UsedBufferSize)));
                }
            }
            // Null is returned when the piece is unknown, has no room, or failed to load.
            if (piece == null)
            {
                return null;
            }
            // Updating the access time keeps a piece that is being served from being dropped as
            // idle.
            piece.LastAccessTime = tickSecond;
            return new MSnippet
            {
                Start = rsm.Start,
                Data = piece.GetBytes(rsm.Start, rsm.Length),
                PieceHash = rsm.PieceHash,
                TaskID = rsm.TaskID,
                PieceID = rsm.PieceID
            };
        }

        internal void CanFree(string pieceHash)
        {
            // Only a piece already in memory can be marked. Unknown hashes are ignored.
            Piece piece = FindHotPiece(pieceHash);
            if (piece != null)
            {
                piece.IsFreeable = true;
            }
        }

        internal int UsedBufferSize
        {
            get
            {
                // The total is recomputed on each read from the lengths of the pieces held in
                // memory.
                int pieceBufSize = 0;
                lock (hotPieces)
                {
                    foreach (Piece piece in hotPieces.Values)
                    {
                        pieceBufSize += piece.Length;
                    }
                }
                return pieceBufSize;
            }
        }

        internal int BufferSize
        {
            get
            {
                return (int)(bufferSize / 1024 / 1024);
            }
            set
            {
                // Clamped to 10..1024 MB and stored in bytes. The getter rounds down to whole MB.
                bufferSize = GT.EnsureRange(value, 10, 1024) * 1024 * 1024;
            }
        }

        internal static Uploader TheUploader
        {
            get;
            private set;
        }
    }
}
