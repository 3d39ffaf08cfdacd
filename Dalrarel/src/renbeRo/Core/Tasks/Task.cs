/*
 * Tracks one shared file's transfer: a table of fixed-size pieces, the partner peers that share
 * the file, and the pieces being fetched now, and saves the piece table to an XML task file. A
 * task is either reloaded from that file or built from publish information, which fills the table
 * with Empty tags and connects to the listed peers. Partner messages find and swap peers,
 * CheckPieceStatus and OnReceivePieceStatus learn which pieces a partner holds, and DownloadPiece,
 * RequestNextSnippet and OnReceive fetch snippets and write finished pieces into the temp file.
 * CheckDownload does its work on one tick second in twenty, timing out stalled pieces and
 * re-requesting snippets. pieceTags, partners and downPieces are each guarded by a lock on the
 * collection itself.
 */
using System;
using System.Collections.Generic;
using Dalrarel.Tools;
using System.Threading;
using System.Xml;
using Dalrarel.renbeRo.Tools;
using System.IO;
using Dalrarel.renbeRo.Core.ActivePeers;

using Module = Dalrarel.renbeRo.Tools.Module;

namespace Dalrarel.renbeRo.Core.Tasks
{
    /// <summary>
    /// A piece tag moves from Empty to Receiving in DownloadPiece and to Ready in OnReceive;
    /// CheckDownload puts a tag that has been downloading too long back to Empty.
    /// </summary>
    class Task
    {
        /// <summary>
        /// Also the stall threshold for re-requesting snippets in CheckDownload and the cap on
        /// initial connections in the publish constructor.
        /// </summary>
        const int CHECK_DOWNLOAD_INTERVAL = 20;//检查传输的周期
        /// <summary>
        /// 20 * 60 = 1200 tick seconds, compared with tickSecond minus the piece's
        /// DownloadStartTime.
        /// </summary>
        const int CANCEL_PIECE_TIME = 20 * 60;//取消piece的等待时间

        TransferService transferService;

        /// <summary>
        /// Piece tags keyed by piece index (0 to Count-1), which GetPieceLength relies on; this is
        /// also the lock object for the table.
        /// </summary>
        Dictionary<int, PieceTag> pieceTags = new Dictionary<int, PieceTag>();

        /// <summary>
        /// Peers confirmed as sharing this file, unique by PeerID (see AddPartner); locked on
        /// itself.
        /// </summary>
        List<Partner> partners = new List<Partner>();
        
        /// <summary>
        /// Tick second after which FindMorePartners next sends partner messages to connected peers.
        /// </summary>
        int nextOnlineFindPartnersTime;

        /// <summary>
        /// Tick second after which FindMorePartners next sends partner messages directly to active
        /// peers from the peer list.
        /// </summary>
        int nextOfflineFindPartnerTime;

        /// <summary>
        /// Pieces being downloaded, keyed by piece ID; a piece is added in DownloadPiece and
        /// removed when complete or timed out.
        /// </summary>
        Dictionary<int, Piece> downPieces = new Dictionary<int, Piece>();

        /// <summary>
        /// Receives the byte count of every snippet in OnReceive; InstantSpeed, Speed and LeftTime
        /// read from it.
        /// </summary>
        FlowMeter speedMeter = new FlowMeter(CHECK_DOWNLOAD_INTERVAL, true);
        
     
        /// <summary>
        /// Random phase in 0..19 so that tasks spread their CheckDownload work over different
        /// seconds; with checkPoint 7 a task acts at ticks 7, 27, 47 and so on.
        /// </summary>
        int checkPoint = new Random(Guid.NewGuid().GetHashCode()).Next(CHECK_DOWNLOAD_INTERVAL);

        /// <summary>
        /// 加载本地文件
        /// </summary>
        internal Task(TransferService tService, string taskFilename)
        {
            // Set before Load because Load reads TaskFilename-independent fields but the task must
            // know its file for later Save calls.
            this.transferService = tService;
            this.TaskFilename = taskFilename;

            // Load returns -1 for a missing file and -2 for any read error, so any non-positive
            // value means failure.
            TaskID = Load(taskFilename);
            if (TaskID <= 0) throw new ApplicationException(string.Format("读取任务文件{0}失败", taskFilename));

            // Needs FileName from Load and the static DownloadFolder to be set already.
            GenerateTempFile();
        }

        /// <summary>
        /// 创建任务（用于将本地 文件 共享发布）
        /// </summary>
        internal Task(TransferService tService, Core.SharePublish.PublishInformation publishInfo, string taskFolder)
        {
            this.transferService = tService;

            // Task file name is derived from the file hash, so one task file exists per shared
            // file in taskFolder.
            TaskFilename = CreateTaskFileName(taskFolder, publishInfo.Publish.FileHash);
            // The task ID is fresh for a published file; a reloaded task keeps the ID stored in
            // its XML.
            TaskID = GetNewTaskID();
            FileName = publishInfo.Publish.Name;
            FileHash = publishInfo.Publish.FileHash;
            FileSize = publishInfo.Publish.Size;
            PieceSize = publishInfo.Publish.PieceLength;
            CreateTime = publishInfo.Publish.CreationTime;
            WriteTime = publishInfo.Publish.WriteTime;
            AccessTime = publishInfo.Publish.LastAccessTime;
            StartTime = DateTime.UtcNow;
            Priviledge = TaskPriviledge.Normal;
            Status = TaskStatus.Transfering;
            
            Description = publishInfo.Publish.Description;

            GenerateTempFile();

            // Piece IDs are assigned in the order of PiecesHash, so the index in that list is the
            // piece's position in the file.
            int pieceID = 0;
            foreach (string pieceHash in publishInfo.Publish.PiecesHash)
            {
                pieceTags.Add(pieceID, new PieceTag()
                {
                    PieceID = pieceID,
                    PieceHash = pieceHash,
                    Status = PieceStatus.Empty,
                });

                pieceID++;
            }

            // The loop connects while connectionCount is 0 to 20 and stops when it reaches 21, so
            // at most 21 listed peers are contacted here.
            int connectionCount = 0;
            foreach (PeerInfo pi in publishInfo.Peers)
            {
                if (connectionCount > CHECK_DOWNLOAD_INTERVAL) break;

                // Only opens a connection; the peer becomes a partner later, when its partner
                // message arrives.
                ConnectForTransfer(pi.PeerID, pi.LocalIP, pi.IP, pi.UDPPort);
                connectionCount++;
            }
        }

        private void GenerateTempFile()
        {
            // Path.GetFileName drops any directory part of FileName so the temp file always lands
            // inside DownloadFolder.
            TempDownloadFile = Path.Combine(DownloadFolder, Path.GetFileName(FileName) + Constants.TEMP_FILE_EXTENSION);
        }


        /// <summary>
        /// Last ID handed out in this process, shared by all tasks.
        /// </summary>
        private static int previousTaskID = 0;

        /// <summary>
        /// Makes IDs strictly increasing within the process: if HTime.DDTime returns 500 twice, the
        /// second call yields 501.
        /// </summary>
        private static int GetNewTaskID()
        {
            int newID = HTime.DDTime(true);
            if (newID <= previousTaskID) 
                newID = previousTaskID + 1;
            previousTaskID = newID;
            return newID;
        }

        /// <summary>
        /// Creates an element with the content's ToString text, or an empty element when content is
        /// null, and appends it to parent.
        /// </summary>
        private XmlNode AppendNode(XmlDocument doc, XmlNode parent, string name, object content)
        {

            XmlNode node = doc.CreateNode(XmlNodeType.Element, name, string.Empty);
            if (content != null)
            {
                node.InnerText = content.ToString();
            }

            parent.AppendChild(node);

            return node;
        }

        /// <summary>
        /// Writes the task as renbeRoTask (Version 1.0) with file metadata and a Pieces list;
        /// returns false after logging if anything throws. Status and Priviledge are not written.
        /// </summary>
        internal bool Save()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "renbeRoTask", string.Empty);
                xmlDoc.AppendChild(node);

                XmlAttribute attribute = xmlDoc.CreateAttribute("Version");
                attribute.Value = "1.0";
                node.Attributes.Append(attribute);

                AppendNode(xmlDoc, node, "TaskID", TaskID);
                AppendNode(xmlDoc, node, "FileName", FileName);
                AppendNode(xmlDoc, node, "FileHash", FileHash);
                AppendNode(xmlDoc, node, "FileSize", FileSize);
                AppendNode(xmlDoc, node, "PieceSize", PieceSize);
                AppendNode(xmlDoc, node, "FileCreateTime", CreateTime);
                AppendNode(xmlDoc, node, "FileWriteTime", WriteTime);
                AppendNode(xmlDoc, node, "FileAccessTime", AccessTime);

                AppendNode(xmlDoc, node, "StartTime", StartTime);
                AppendNode(xmlDoc, node, "Description", Description);
                // The Count attribute is informational; Load rebuilds the table from the Piece
                // elements themselves.
                XmlNode nodes = AppendNode(xmlDoc, node, "Pieces", null);
                attribute = xmlDoc.CreateAttribute("Count");
                attribute.Value = pieceTags.Count.ToString();
                nodes.Attributes.Append(attribute);

                lock (pieceTags)
                {
                    foreach (PieceTag pt in pieceTags.Values)
                    {
                        XmlNode nodePiece = AppendNode(xmlDoc, nodes, "Piece", pt.PieceHash);

                        attribute = xmlDoc.CreateAttribute("ID");
                        attribute.Value = pt.PieceID.ToString();
                        nodePiece.Attributes.Append(attribute);

                        attribute = xmlDoc.CreateAttribute("Status");
                        // Only Ready is kept; a Receiving piece is stored as 0 and so reloads as
                        // Empty and is downloaded again.
                        attribute.Value = pt.Status == PieceStatus.Ready ? "1" : "0";
                        nodePiece.Attributes.Append(attribute);

                        nodePiece.InnerText = pt.PieceHash;


                        nodes.AppendChild(nodePiece);
                    }
                }

                // Dates and numbers are written by ToString and read back by DateTime.Parse and
                // long.Parse in Load.
                xmlDoc.Save(TaskFilename);
                return true;
            }
            catch (Exception ex)
            {
                RenbeRoLog.Log(ex);
                return false;
            }
        }


        /// <summary>
        /// Missing nodes throw, which Load catches and turns into its -2 result.
        /// </summary>
        private XmlNode ReadNode(XmlNode parent, string nodeName)
        {
            XmlNode n = parent.SelectSingleNode(nodeName);
            if (n == null)
                throw new ApplicationException(string.Format("Invalie renbeRo task XML file: node {0} not found.", nodeName));

            return n;
        }

        private string ReadText(XmlNode parent, String nodeName)
        {
            return ReadNode(parent, nodeName).InnerText;
        }

        private long ReadInt(XmlNode parent, string nodeName)
        {
            return long.Parse(ReadText(parent, nodeName));
        }

        private DateTime ReadDateTime(XmlNode parent, string nodeName)
        {
            return DateTime.Parse(ReadText(parent, nodeName));
        }

        /// <summary>
        /// Fills this task from a file written by Save and returns the stored TaskID, -1 if the
        /// file does not exist, or -2 if reading or parsing fails.
        /// </summary>
        internal int Load(string xmlFile)
        {
            if (!File.Exists(xmlFile))
            {
                return -1;
            }

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // No resolver, so the document cannot pull in external entities or DTDs while
                // loading.
                xmldoc.XmlResolver = null;
                xmldoc.Load(xmlFile);
                // If the root is not renbeRoTask this is null and the next read throws, giving -2.
                XmlNode root = xmldoc.SelectSingleNode("/renbeRoTask");

                FileName = ReadText(root, "FileName");
                FileHash = ReadText(root, "FileHash");
                FileSize = ReadInt(root, "FileSize");
                // PieceSize must be set before GetPieceLength is used below.
                PieceSize = (int)ReadInt(root, "PieceSize");

                CreateTime = ReadDateTime(root, "FileCreateTime");
                WriteTime = ReadDateTime(root, "FileWriteTime");
                AccessTime = ReadDateTime(root, "FileAccessTime");
                StartTime = ReadDateTime(root, "StartTime");
                Description = ReadText(root, "Description");

                //分块标志
                XmlNodeList pieceTagNodes = root.SelectNodes("/renbeRoTask/Pieces/Piece");

                lock (pieceTags)
                {
                    // Clearing first means a second Load replaces the table instead of failing on
                    // duplicate keys.
                    pieceTags.Clear();

                    foreach (XmlNode node in pieceTagNodes)
                    {
                        //初始读取时添加
                        PieceTag pt = new PieceTag();
                        pt.PieceID = int.Parse(node.Attributes["ID"].Value);

                        pt.Status = node.Attributes["Status"].Value == "1" ? PieceStatus.Ready : PieceStatus.Empty;
                        pt.PieceHash = node.InnerText;


                        pieceTags.Add(pt.PieceID, pt);
                    }

                    // Counted in a second pass because GetPieceLength needs the final piece count
                    // to size the last piece.
                    realFinished = 0;
                    foreach (PieceTag pt in pieceTags.Values)
                    {
                        if (pt.Status == PieceStatus.Ready)
                        {
                            realFinished += GetPieceLength(pt.PieceID);
                        }
                    }
                }

                // A reloaded task always resumes as transferring.
                this.Status = TaskStatus.Transfering;

                // TaskID is read last, so any earlier failure still yields -2 rather than a valid
                // ID.
                return (int)ReadInt(root, "TaskID");
            }
            catch (Exception ex)
            {
                RenbeRoLog.Log(Module.TransferTasks, LogType.Error, ex);
                return -2;
            }
        }

        internal static string CreateTaskFileName(string taskFileFolder, string fileHash)
        {
            // Path.GetFileName keeps any path separators in the hash from moving the file out of
            // taskFileFolder.
            return Path.Combine(taskFileFolder, Path.GetFileName(fileHash)) + Constants.TASK_INFO_FILE_EXT;
        }

        /// <summary>
        /// Returns false and adds nothing when a partner with the same PeerID already exists.
        /// </summary>
        private bool AddPartner(Peer peer)
        {
            lock (partners)
            {
                foreach (Partner p in partners)
                {
                    if (p.Peer.PeerID == peer.PeerID) return false;
                }

                partners.Add(new Partner(peer));
            }
            return true;
        }

        private void RemovePartner(Peer p)
        {
            lock (partners)
            {
                foreach (Partner partner in partners)
                {
                    if (partner.Peer.PeerID == p.PeerID)
                    {
                        // The break is needed because removing during foreach would make the
                        // enumerator throw on its next step.
                        partners.Remove(partner);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a partner message from a peer: adopts its PeerID on first contact, asks it about
        /// missing pieces, connects to every peer it lists that is not a partner yet, and answers
        /// if the message still has hops.
        /// </summary>
        internal void ProcessPartnerMessage(MPartner pm)
        {
            if (string.IsNullOrEmpty(pm.Connection.Peer.PeerID))
            {
                // An empty PeerID marks the first partner message on this connection, so this is
                // when the peer becomes a partner.
                pm.Connection.Peer.PeerID = pm.PeerID;
                OnPartnerConnect(pm.Connection);
            }

            CheckPieceStatus(pm.Connection);

            List<PeerInfo> check = PeersHelper.DecodePeerInfo(pm.PeersInformation);
            foreach (PeerInfo pi in check)
            {
                if (FindPartner(pi.PeerID) == null)
                {
                    ConnectForTransfer(pi.PeerID, pi.LocalIP, pi.IP, pi.UDPPort);
                }
            }

            // The answer carries hops 0, so receiving an answer never triggers another one and two
            // peers do not answer each other endlessly.
            if (pm.Hops > 0)
            {
                transferService.SendMessageOut(pm.Connection, CreatePartnerMessage(0));
            }
        }

        /// <summary>
        /// Returns true if the peer is already a partner or a connection object was obtained, false
        /// only when ConnectTo returns null.
        /// </summary>
        private bool ConnectForTransfer(string peerid, string localIP, string ip, int port)
        {
            if (FindPartner(peerid) != null) return true;

            // A non-empty local IP is preferred over the public one.
            if (!string.IsNullOrEmpty(localIP)) ip = localIP;

            Connection conn = transferService.ConnectTo(ConnectionType.MagicUdpConnection, ip, port);
            if (conn == null) return false;

            conn.Purpose = ConnectPurpose.Task;
            // Purpose and the file hash tag associate this connection with this task.
            conn.Tag = this.FileHash;

            return true;
        }

        /// <summary>
        /// Called with a running seconds counter; acts only on ticks matching checkPoint and only
        /// while the task is transferring.
        /// </summary>
        internal void CheckDownload(int tickSecond)
        {
            if (tickSecond % CHECK_DOWNLOAD_INTERVAL != checkPoint) return;
            if (Status != TaskStatus.Transfering) return;

            FindMorePartners(tickSecond);

            //检查正在下载piece
            lock (downPieces)
            {
                foreach (Piece piece in downPieces.Values)
                {
                    // Seconds since this piece's download began.
                    int intervalDown = tickSecond - piece.DownloadStartTime;//距离开始下载维持的时间，用于判断有没有开始下嘛~~~

                    // After 1200 seconds the piece is given up: its tag goes back to Empty so
                    // another partner can serve it later.
                    if (intervalDown > CANCEL_PIECE_TIME)
                    {
                        PieceTag tag = FindPieceTag(piece.PieceID);
                        tag.Status = PieceStatus.Empty;

                        piece.Suspend();
                        downPieces.Remove(piece.PieceID);
                        GC.Collect();
                        RenbeRoLog.Log(Module.TransferTasks, LogType.Hint, string.Format("无法下载文件{0}的数据块{1}，暂取消", this.FileName, piece.PieceID));

                        // Only one piece is removed per pass because removing from downPieces ends
                        // the foreach's valid enumeration.
                        break;
                    }
                    else if (tickSecond - piece.LastAccessTime > CHECK_DOWNLOAD_INTERVAL)
                    {
                        for (int i = 0; i < 50; i++)
                        {
                            MRequestSnippet msg = piece.GetNextSnippet();
                            if (msg == null)
                            {
                                break;
                            }

                            foreach (Partner p in partners)
                            {
                                try
                                {
                                    transferService.SendMessageOut(p.Peer.Connection, msg);
                                }
                                catch (Exception ex)
                                {
                                    RemovePartner(p.Peer);
                                    RenbeRoLog.Log(Module.TransferTasks, LogType.Error, string.Format("向连接{0}发送数据异常:{1}", p.Peer.PeerID, ex.Message));
                                    // Leaves the partner loop after a failed send, since
                                    // RemovePartner changed the list being enumerated.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // When there are more than two pieces but fewer than two in progress, ask up to seven
            // partners (count++ > 5 stops after the seventh) which pieces they have.
            if (pieceTags.Count > 2 && downPieces.Values.Count < 2)
            {
                lock (partners)
                {
                    //当Pieces数量较多且下载的数量较少时，继续找点有货的partner
                    
                    int count = 0;
                    foreach (Partner p in partners)
                    {
                        CheckPieceStatus(p.Peer.Connection);

                        if (count++ > 5) break;
                    }
                }
            }
        }

        /// <summary>
        /// Broadcasts partner messages with hops 5 on two timers; each delay is derived by
        /// GT.StepCase from the current partner count and the listed second values.
        /// </summary>
        private void FindMorePartners(int timeInSecond)
        {
            int count = 0;
            lock (partners)
            {
                count = partners.Count;
            }

            MPartner mpr = null;
            //在线寻求发现
            if (nextOnlineFindPartnersTime < timeInSecond)
            {
                nextOnlineFindPartnersTime = timeInSecond + GT.StepCase(count, 10 * 60, 2, 30, 5, 60, 10, 3 * 60, 20, 5 * 60);

                mpr = CreatePartnerMessage(5);
                List<Peer> connections = transferService.GetConnectedPeers();
                foreach (Peer p in connections)
                {    
                    transferService.SendMessageOut(p.Connection, mpr);
                }
            }

            //离线
            if (nextOfflineFindPartnerTime < timeInSecond)
            {
                nextOfflineFindPartnerTime = timeInSecond + GT.StepCase(count, 15 * 60, 2, 30, 5, 1 * 90, 10, 5 * 60, 20, 10 * 60);

                // One message is built per pass and reused when both timers fire.
                if (mpr == null) mpr = CreatePartnerMessage(5);

                List<PeerInfo> peers = transferService.GetMostActivePeers(300);

                foreach (PeerInfo pi in peers)
                {
                    transferService.DirectSend(pi.IP, pi.UDPPort, mpr);
                }
            }
        }

        /// <summary>
        /// Builds a partner message for this file hash that carries the current partners, so
        /// receivers can connect to them.
        /// </summary>
        private MPartner CreatePartnerMessage(byte hops)
        {
            List<Peer> partnerPeers = new List<Peer>();
            lock (partners)
            {
                foreach (Partner p in partners) partnerPeers.Add(p.Peer);
            }

            MPartner mpr = new MPartner(this.FileHash, PeersHelper.CreateSwapMessage(partnerPeers));
            mpr.Hops = hops;
            return mpr;
        }

        /// <summary>
        /// Every piece but the last has PieceSize bytes; the last holds the rest. With FileSize
        /// 10,000,000 and PieceSize 4,194,304 over 3 pieces, pieces 0 and 1 get 4,194,304 and piece
        /// 2 gets 10,000,000 - 8,388,608 = 1,611,392.
        /// </summary>
        private int GetPieceLength(int pieceID)
        {
            if (pieceID < pieceTags.Count - 1)
            {
                return this.PieceSize;
            }
            else
            {
                // Multiplied in long so large files do not overflow before the subtraction.
                return (int)(this.FileSize - (long)(pieceTags.Count-1)*this.PieceSize);
            }
        }

        /// <summary>
        /// Sends one MCheckPiece listing up to seven Empty piece hashes, each prefixed with ";",
        /// starting at a random index and wrapping, so different partners are asked about different
        /// pieces.
        /// </summary>
        private void CheckPieceStatus(Connection conn)
        {
            int count = 0;
            int start = RandomHelper.Next(pieceTags.Count);

            string pieceHashs = string.Empty;
            for (int i = 0; i < pieceTags.Count; i++)
            {
                PieceTag pt = FindPieceTag(start);
                if (pt != null && pt.Status == PieceStatus.Empty)
                {
                    pieceHashs += ";" + pt.PieceHash;

                    count++;
                    // Stops at the seventh hash (count > 6), or once every piece has been listed.
                    if (count > 6 || count >= pieceTags.Count) break;
                }
                start = (start + 1) % pieceTags.Count;
            }

            // Nothing is sent when no piece is Empty.
            if (pieceHashs.Length > 0)
            {
                transferService.SendMessageOut(conn, new MCheckPiece()
                {
                    PieceHashs = pieceHashs,
                    TaskID = TaskID,
                });
            }
        }

        /// <summary>
        /// Registers the peer as a partner and asks it at once which missing pieces it holds.
        /// </summary>
        internal void OnPartnerConnect(Connection conn)
        {
            AddPartner(conn.Peer);

            CheckPieceStatus(conn);
        }

        /// <summary>
        /// Only a Ready answer for a piece this task still lacks starts work; the partner also
        /// records the piece for later choice in OnReceive.
        /// </summary>
        internal void OnReceivePieceStatus(MPieceStatus psm)
        {
            if (psm.Status != PieceStatus.Ready) return;

            PieceTag tag = FindPieceTag(psm.PieceHash);
            if (tag == null || tag.Status == PieceStatus.Ready) return;

            Partner p = FindPartner(psm.Connection.Peer);
            if (p != null) p.AddReadyPiece(tag.PieceID);

            DownloadPiece(tag.PieceID, psm.Connection);
        }

        /// <summary>
        /// Starts fetching a piece only when its tag is Empty, reusing an existing Piece object if
        /// one is still in downPieces.
        /// </summary>
        private void DownloadPiece(int targetPieceID, Connection conn)
        {
            PieceTag pt = FindPieceTag(targetPieceID);
            if (pt == null || pt.Status != PieceStatus.Empty) return;

            Piece p = FindPieceByID(targetPieceID);
            if (p == null)
            {
                    int pieceLength = GetPieceLength(pt.PieceID);
                    // If the transfer service refuses more buffer the tag stays Empty, so a later
                    // status answer can retry it.
                    if (transferService.RequireMoreBuffer(this, pieceLength))
                    {
                        p = new Piece(TaskID, pt.PieceHash, pt.PieceID, pieceLength);
                        lock (downPieces)
                        {
                            downPieces.Add(pt.PieceID, p);
                        }
                    }
                    else
                    {
                        RenbeRoLog.Log(Module.TransferTasks, LogType.Hint, "因缓冲区不足，延后下载新的待下载块");
                        return;
                    }
            }

            pt.Status = PieceStatus.Receiving;
            RenbeRoLog.Log(Module.TransferTasks, LogType.Hint, string.Format("开始下载文件{0}的数据块{1}", this.FileName, targetPieceID));

            // Fifty snippet requests go out at once on this one connection; later requests follow
            // one per received snippet in OnReceive.
            for (int i = 0; i < 50; i++)
            {
                RequestNextSnippet(conn, p);
            }
        }

        /// <summary>
        /// Sends the piece's next snippet request, if it has one, on the given connection.
        /// </summary>
        private void RequestNextSnippet(Connection conn, Piece piece)
        {
            if (conn == null || piece == null) return;

            MRequestSnippet msg = piece.GetNextSnippet();
            if (msg != null)
            {
                transferService.SendMessageOut(conn, msg);
            }
        }

        /// <summary>
        /// Stores a received snippet; returns the piece when it has just become complete and null
        /// otherwise, including for snippets of pieces no longer being downloaded.
        /// </summary>
        internal Piece OnReceive(MSnippet message, int tickSecond)
        {

            Piece piece = FindPieceByID(message.PieceID);
            if (piece == null) return null;

            speedMeter.AddFlow(message.Data.Length);
            // Resets the stall timer that CheckDownload compares against.
            piece.LastAccessTime = tickSecond;

            // PutBytes returning true is the completion case handled below.
            if (piece.PutBytes(message.Data, message.Start))
            {
                RenbeRoLog.Log(Module.TransferTasks, LogType.Hint, string.Format("已成功下载了文件{0}的数据块{1}", this.FileName, piece.PieceID));

                    // The piece is written at its offset in the temp file, computed as PieceID
                    // times PieceSize in long, so offsets beyond 2 GB do not overflow.
                    PieceDiskIO.SavePiece(piece, TempDownloadFile, (long)piece.PieceID * PieceSize);

                    // Removed before UpdateTempFinished so its bytes leave tempFinished just as
                    // its length is added to realFinished, keeping Finished from counting them
                    // twice.
                    lock (downPieces)
                    {
                        downPieces.Remove(piece.PieceID);
                    }
                    UpdateTempFinished();
                    Interlocked.Add(ref realFinished, piece.Length);

                    List<int> emptyPieceIDs = new List<int>();

                    // Starts at the tag count and drops by one for each Ready tag, so zero means
                    // every piece is done.
                    int countRemainingPieces = 0;
                    lock (pieceTags)
                    {
                        countRemainingPieces = pieceTags.Count;

                        foreach (PieceTag pt in pieceTags.Values)
                        {
                            // Matching by hash marks every tag with the same hash as Ready, so the
                            // same data is written at each such tag's offset too and counted once
                            // for each tag that was still Empty.
                            if (pt.PieceHash == piece.PieceHash)
                            {
                                if (pt.PieceID != piece.PieceID && pt.Status != PieceStatus.Ready)
                                {
                                    PieceDiskIO.SavePiece(piece, TempDownloadFile, (long)pt.PieceID * PieceSize);
                                    if (pt.Status == PieceStatus.Empty) Interlocked.Add(ref realFinished, piece.Length);
                                }
                                pt.Status = PieceStatus.Ready;
                            }

                            if (pt.Status == PieceStatus.Empty)
                            {
                                emptyPieceIDs.Add(pt.PieceID);
                            }

                            //Pieces全部下载完成
                            if (pt.Status == PieceStatus.Ready)
                            {
                                countRemainingPieces--;
                            }
                        }
                    }

                    if (countRemainingPieces!=0)
                    {
                        // The sender gets asked for another Empty piece it holds; a sender that is
                        // not a partner yet is added and asked what it has.
                        Partner p = FindPartner(message.Connection.Peer);
                        if (p != null)
                        {
                            int id = p.GetNextDownloadPiece(emptyPieceIDs);
                            if (id > -1) DownloadPiece(id, message.Connection);
                        }
                        else
                        {
                            AddPartner(message.Connection.Peer);
                            CheckPieceStatus(message.Connection);
                        }
                    }
                    else
                    {
                        // On completion Finished is set to exactly FileSize.
                        transferService.TaskCompleted(this);

                        this.tempFinished = 0;
                        realFinished = FileSize;
                    }

                    return piece;
            }
            else
            {
                // An incomplete snippet adds to the in-progress byte count and triggers one new
                // request on the same connection, keeping the request pipeline full.
                tempFinished += message.Data.Length;
                RequestNextSnippet(message.Connection, piece);
            }

            return null;
        }


        /// <summary>
        /// Recomputes tempFinished from the received bytes of every piece still in downPieces.
        /// </summary>
        private void UpdateTempFinished()
        {
            lock (downPieces)
            {
                tempFinished = 0;
                foreach (Piece p in downPieces.Values)
                    tempFinished += p.ReceivedBytes;
            }
        }

        private Piece FindPieceByID(int pieceID)
        {
            lock (downPieces)
            {
                return downPieces.ContainsKey(pieceID) ? downPieces[pieceID] : null;
            }
        }

        private PieceTag FindPieceTag(int pieceid)
        {
            lock (pieceTags) return pieceTags.ContainsKey(pieceid) ? pieceTags[pieceid] : null;
        }

        /// <summary>
        /// Linear scan returning the first tag with this hash, or null.
        /// </summary>
        private PieceTag FindPieceTag(string pieceHash)
        {
            lock (pieceTags)
            {
                foreach (PieceTag p in pieceTags.Values)
                {
                    if (p.PieceHash == pieceHash) return p;
                }
            }
            return null;
        }


        private Partner FindPartner(Peer peer)
        {
            return FindPartner(peer.PeerID);
        }

        private Partner FindPartner(string peerid)
        {
            lock (partners)
            {
                foreach (Partner p in partners)
                {
                    if (p.Peer.PeerID == peerid) return p;
                }
            }
            return null;
        }


        /// <summary>
        /// Hash of each piece in the table's enumeration order.
        /// </summary>
        internal string[] GetPiecesHash()
        {
            List<string> hashs = new List<string>();
            lock (pieceTags)
            {
                foreach (PieceTag pt in pieceTags.Values) hashs.Add(pt.PieceHash);
            }

            return hashs.ToArray();
        }


        /// <summary>
        /// Sums the full lengths of in-progress pieces, not the bytes received so far.
        /// </summary>
        internal int GetActiveBufferSize()
        {
            int size = 0;

            lock (downPieces)
            {
                foreach (Piece p in this.downPieces.Values)
                    size += p.Length;
            }

            return size;
        }

        internal string FileName
        {
            get;
            set;
        }

        internal string TempDownloadFile
        {
            get;
            private set;
        }

        internal string FileHash
        {
            get;
            private set;
        }

        internal long FileSize
        {
            get;
            set;
        }

        internal int PieceSize
        {
            get;
            set;
        }

        internal DateTime CreateTime
        {
            get;
            private set;
        }

        internal DateTime WriteTime
        {
            get;
            private set;
        }

        internal DateTime AccessTime
        {
            get;
            private set;
        }

        internal DateTime StartTime
        {
            get;
            private set;
        }

        internal TaskPriviledge Priviledge
        {
            get;
            set;
        }

        internal TaskStatus Status
        {
            get;
            set;
        }

        internal string Description
        {
            get;
            set;
        }
        
        /// <summary>
        /// realFinished counts bytes of completed pieces, tempFinished bytes received in pieces
        /// still downloading; Finished is their sum.
        /// </summary>
        long tempFinished = 0;
        long realFinished = 0;

        internal long Finished
        {
            get {   return realFinished+tempFinished; }
        }

        internal double InstantSpeed
        {
            get { return speedMeter.Flow; }
        }

        internal double Speed
        {
            get { return speedMeter.GetAverageFlow(); }
        }

        internal TimeSpan LeftTime
        {
            // Remaining bytes are FileSize minus Finished, including partly received pieces.
            get { return speedMeter.GetAverageFlowAndLeftTime(this.FileSize - Finished).LeftTime; }
        }

        internal readonly string TaskFilename;
        internal readonly int TaskID;
        /// <summary>
        /// Shared by all tasks; must be set before any task is constructed because GenerateTempFile
        /// combines it into the temp path.
        /// </summary>
        private static string downloadFolder;
        /// <summary>
        /// 任务临时文件的下载文件夹
        /// </summary>
        internal static string DownloadFolder { 
            get { return downloadFolder; }
            // Setting the folder also creates it when it does not exist.
            set { downloadFolder = value; 
                if (!Directory.Exists( downloadFolder))
                    Directory.CreateDirectory( downloadFolder);
            }
        }

    }
}
