/*
 * Keeps this node's shared files and the publishes received from other peers, and answers remote
 * get and search requests. AddShareFile copies outside files into the share folder and starts
 * hashing; HashCompleted then adds the result to myShared, deduplicated by file hash, and
 * observers get a fresh copy of the list. SharePublisher feeds incoming requests to ProcessGet and
 * ProcessSearch, and incoming publishes to OnReceivePublish, which fills incommingShared keyed by
 * publish ID. Observers always receive copies, and the constructor also sets the static
 * TheShareManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  /// <summary>
  /// 共享文件管理
  /// </summary>
  class ShareManager : IHashCompleteNotify
  {
    private SharePublisher sharePublisher;
    private string shareFolder;
    private List<ShareEntity> myShared = new List<ShareEntity>();
    private List<ISharePublishObserver> observers = new List<ISharePublishObserver>();
    private Dictionary<string, PublishInformation> incommingShared
      = new Dictionary<string, PublishInformation>();

    internal ShareManager(SharePublisher sp, string shareFolder)
    {
      sharePublisher = sp;
      if (string.IsNullOrEmpty(shareFolder))
      {
        throw new ArgumentException("Invalid share folder");
      }
      // Spaces and then trailing slashes of either kind are cut so later prefix checks and
      // Path.Combine line up; e.g. "D:\Share\ " becomes "D:\Share".
      shareFolder = shareFolder.Trim().TrimEnd("\\/".ToCharArray());
      if (!Directory.Exists(shareFolder))
      {
        Directory.CreateDirectory(shareFolder);
      }
      this.shareFolder = shareFolder;
      // Files already in the folder are queued for hashing before TheShareManager is set.
      AddShareFolder(shareFolder);

      TheShareManager = this;
    }
    internal void AddObserver(ISharePublishObserver observer)
    {
      lock (observers)
      {
        observers.Add(observer);
        // Reporting inside the observers lock works because ReportSharedChanged takes the same
        // re-entrant lock again. The new observer gets the current list right away, and so do all
        // the others.
        ReportSharedChanged();
      }
    }

    private void ReportSharedChanged()
    {
      // The copy is taken before the observers lock, so observers get a snapshot and never the
      // live list.
      List<ShareEntity> copy = CloneShareEntities();
      lock (observers)
      {
        foreach (ISharePublishObserver observer in observers)
        {
          observer.OnShareEntityUpdated(copy);
        }
      }
    }

    internal int Search(SearchPoint point, string keywords, string fileTypes)
    {
      MSearch sMsg = new MSearch();
      sMsg.Point = point;
      sMsg.KeyWords = keywords;
      sMsg.FileType = fileTypes;
      return sharePublisher.Search(sMsg);
    }

    private bool InShareFolder(string filename)
    {
      if (String.IsNullOrEmpty(filename))
      {
        return false;
      }
      // Case-insensitive prefix test with the separator appended, so with folder "D:\Share" the
      // file "D:\ShareX\a" does not count as inside.
      return filename.ToUpper().StartsWith(this.shareFolder.ToUpper() + Path.DirectorySeparatorChar);
    }

    internal bool AddShareFile(string sourceShareFile)
    {
      bool fileExisted;
      return AddShareFile(sourceShareFile, out fileExisted);
    }

    /// <summary>
    /// Returning true means hashing started, not that the file is shared, because HashCompleted may
    /// still drop it as a duplicate by hash. fileExisted is true only when a file with the same
    /// name already sits in the share folder.
    /// </summary>
    internal bool AddShareFile(string sourceShareFile, out bool fileExisted)
    {
      fileExisted = false;
      if (string.IsNullOrEmpty(sourceShareFile))
      {
        return false;
      }
      string ext = Path.GetExtension(sourceShareFile);
      if (ext != null && ext.ToUpper() == Constants.TEMP_FILE_EXTENSION)
      {
        return false;
      }
      FileInfo fi = new FileInfo(sourceShareFile);
      if (!fi.Exists || fi.Length > Constants.MAX_SHARE_FILE_SIZE)
      {
        //当前支持最大20M文件
        return false;
      }

      string shareFile = sourceShareFile;
      if (!InShareFolder(sourceShareFile))
      {//文件要拷贝到文件夹中，并且有不要重名了
        // Files from elsewhere keep their name; the existence check plus CopyTo without overwrite
        // leaves files already in the folder untouched.
        shareFile = Path.Combine(this.shareFolder, fi.Name);
        if (File.Exists(shareFile))
        {
          fileExisted = true;
          return false;
        }
        //拷贝
        fi.CopyTo(shareFile, false/*no overwrite*/);
      }

      // This instance is passed to StreamSHA as the IHashCompleteNotify, so the finished entity
      // comes back through HashCompleted.
      ShareEntity shareEntity = new ShareEntity(shareFile);

      //计算HASH
      new StreamSHA(shareEntity, true, this);
      return true;
    }

    /// <summary>
    /// Only the top level of the folder is scanned. A missing folder gives 0, and the count is of
    /// files accepted for hashing.
    /// </summary>
    internal int AddShareFolder(string folder)
    {
      int addedCount = 0;
      if (Directory.Exists(folder))
      {
        string[] files = Directory.GetFiles(folder);
        foreach (string file in files)
        {
          addedCount += AddShareFile(file) ? 1 : 0;
        }
      }
      return addedCount;
    }

    #region IHashComplete
    public void HashCompleted(ShareEntity shareEntity)
    {
      // Deduplication is by FileHash, so identical content under two names is shared once.
      // Observers are told after the lock is released.
      lock (myShared)
      {
        foreach (ShareEntity se in myShared)
        {
          if (shareEntity.FileHash == se.FileHash)
          {
            //已经存在了
            return;
          }
        }
        myShared.Add(shareEntity);
      }
      ReportSharedChanged();
    }
    #endregion

    #region 对本节点共享的文件的操作
    /// <summary>
    /// Returns a new list of the same entity objects, so callers can iterate without holding
    /// myShared.
    /// </summary>
    internal List<ShareEntity> CloneShareEntities()
    {
      List<ShareEntity> shareEntities = new List<ShareEntity>();
      lock (myShared)
      {
        shareEntities.AddRange(myShared);
      }
      return shareEntities;
    }
    #endregion
    #region 经由SharePublisher的调用
    internal void ProcessGet(MGetPublish gpm)
    {
      if (gpm == null)
      {
        return;
      }
      List<MPublish> pPMsgs = new List<MPublish>();
      // A year after 1999 marks the field as set. default(DateTime) has year 1, so a request that
      // leaves PublishTime unset skips this block.
      if (gpm.PublishTime.Year > 1999)
      {//客户端希望得到发布的资料 在发布时间之后的	
        lock (myShared)
        {
          foreach (ShareEntity se in myShared)
          {
            // Only files written after the requester's given publish time are offered.
            if (se.EntityInfo.LastWriteTimeUtc > gpm.PublishTime)
            {
              pPMsgs.Add(CreatePublishMessage(PublishType.ByFileGetting, se));
            }
          }
        }
      }
      if (gpm.TransferStartTime.Year > 1999)
      {//客户端希望得到的传输任务 在传输开始时间之后的
        // Tasks come from the static TransferService, which must already exist when a request asks
        // for them.
        List<Tasks.Task> tasks = Tasks.TransferService.TheTransferService.CopyTasks();
        foreach (Tasks.Task task in tasks)
        {
          if (task.StartTime > gpm.TransferStartTime)
          {
            pPMsgs.Add(CreatePublishMessage(PublishType.ByTransferTask, task));
          }
        }
      }
      foreach (MPublish pMsg in pPMsgs)
      {
        // CreatePublishMessage returns null for unhashed files, so this check skips those and also
        // drops task publishes that have no piece hashes.
        if (pMsg != null && pMsg.PiecesHash != null && pMsg.PiecesHash.Length > 0)
        {
          sharePublisher.SendMessageOut(gpm.Connection, pMsg);
        }
      }
    }
    internal void ProcessSearch(MSearch sMsg)
    {
      //搜索出来的是通过发布搜索返回的
      List<ShareEntity> shared = new List<ShareEntity>();
      // Each entity is added at most once: the else-if chain stops at the first enabled point that
      // matches, checked as file name, then keywords, then comment.
      KeywordsScanner scanner = new KeywordsScanner(sMsg.KeyWords);
      lock (myShared)
      {
        foreach (ShareEntity se in myShared)
        {
          if ((sMsg.Point & SearchPoint.FileName) == SearchPoint.FileName
          && scanner.IsMatch(se.EntityInfo.Name))
          {
            shared.Add(se);
          }
          else if ((sMsg.Point & SearchPoint.StreamKeywords) == SearchPoint.StreamKeywords
          && scanner.IsMatch(se.Keywords))
          {
            shared.Add(se);
          }
          else if ((sMsg.Point & SearchPoint.StreamComment) == SearchPoint.StreamComment
          && scanner.IsMatch(se.Comments))
          {
            shared.Add(se);
          }
        }
      }
      foreach (ShareEntity se in shared)
      {
        if (se.PiecesHash != null && se.PiecesHash.Length > 0)
        {
          // Answers go back on the connection the search came in on.
          sharePublisher.SendMessageOut(sMsg.Connection, CreatePublishMessage(PublishType.ByFileSearching, se));
        }
      }
    }
    #endregion

    /// <summary>
    /// Returns null for entities whose piece hashes are not ready. The sender identity comes from
    /// ActivePeerService's MyPeerInfo.
    /// </summary>
    private MPublish CreatePublishMessage(PublishType pType, ShareEntity shareEntity)
    {
      if (shareEntity.PiecesHash == null || shareEntity.PiecesHash.Length == 0)
      {
        return null;
      }
      MPeer mPeer = ActivePeers.ActivePeerService.TheActivePeerService.MyPeerInfo;
      return new MPublish()
      {
        Type = pType,
        Name = shareEntity.EntityInfo.Name,
        FileHash = shareEntity.FileHash,
        PiecesHash = shareEntity.PiecesHash,
        Size = shareEntity.EntityInfo.Length,
        PieceLength = shareEntity.PieceLength,
        CreationTime = shareEntity.EntityInfo.CreationTimeUtc,
        LastAccessTime = shareEntity.EntityInfo.LastAccessTimeUtc,
        WriteTime = shareEntity.EntityInfo.LastWriteTimeUtc,
        Keywords = shareEntity.Keywords,
        Description = shareEntity.Comments,
        PeerID = mPeer.InstanceID,
        PeerUDP = mPeer.ServicePort,
        PeerTCP = mPeer.ExtServicePort
      };
    }
    /// <summary>
    /// Task publishes carry empty keywords and description; an empty PiecesHash here is filtered
    /// out later by ProcessGet.
    /// </summary>
    private MPublish CreatePublishMessage(PublishType pType, Tasks.Task task)
    {
      MPeer mPeer = ActivePeers.ActivePeerService.TheActivePeerService.MyPeerInfo;
      return new MPublish()
      {
        Type = pType,
        Name = task.FileName,
        FileHash = task.FileHash,
        PiecesHash = task.GetPiecesHash(),
        Size = task.FileSize,
        PieceLength = task.PieceSize,
        CreationTime = task.CreateTime,
        LastAccessTime = task.AccessTime,
        WriteTime = task.WriteTime,
        Keywords = string.Empty,
        Description = string.Empty,
        PeerID = mPeer.InstanceID,
        PeerUDP = mPeer.ServicePort,
        PeerTCP = mPeer.ExtServicePort
      };
    }

    /// <summary>
    /// Returns the first local entity with this exact FileHash, or null.
    /// </summary>
    internal ShareEntity FindShareByHash(string fileHash)
    {
      lock (myShared)
      {
        foreach (ShareEntity se in myShared)
        {
          if (se.FileHash == fileHash)
          {
            return se;
          }
        }
      }
      return null;
    }
    internal static ShareManager TheShareManager { get; private set; }

    #region 对于其他节点发布资料的处理/业务类方法
    internal void OnReceivePublish(MPublish pmsg)
    {
      // Uses the same ID formula as PublishInformation, so announcements of the same file and
      // piece length from different peers merge.
      string pubID = Hash.GetPublishID(pmsg.FileHash, pmsg.PieceLength);
      PeerInfo peer = new PeerInfo(pmsg.PeerID)
        {
          PeerName = string.Empty,
          CustomName = string.Empty,
          IP = pmsg.PeerIP,
          UDPPort = pmsg.PeerUDP,
          TCPPort = pmsg.PeerTCP
        };
      PublishInformation pInfo = FindPublishInformation(pubID);
      if (pInfo != null)
      {
        // For a known publish, its type flags are ORed in and the peer is added unless its PeerID
        // is already listed.
        pInfo.AddType(pmsg.Type);
        pInfo.AddPeerInfo(peer);
      }
      else
      {
        lock (incommingShared)
        {
          incommingShared.Add(pubID, new PublishInformation(peer, pmsg));
        }
      }

      // Observers are told even when only a peer was added.
      NotifyReceivedSharedChanged();
    }
    private void NotifyReceivedSharedChanged()
    {
      List<PublishInformation> copy = CopyIncomming();
      lock (observers)
      {
        foreach (ISharePublishObserver observer in observers)
        {
          observer.OnReceivePublishChanged(copy);
        }
      }
    }
    internal void RemovePublish(string publishID)
    {
      PublishInformation pub = FindPublishInformation(publishID);
      if (pub != null)
      {
        lock (incommingShared)
        {
          incommingShared.Remove(publishID);
        }
        NotifyReceivedSharedChanged();
      }
    }
    /// <summary>
    /// Removes only entries whose whole Type equals type exactly: an entry holding ByFileGetting
    /// and ByTransferTask survives ClearPublish(ByFileGetting). Observers are notified even when
    /// nothing was removed.
    /// </summary>
    internal void ClearPublish(PublishType type)
    {
      List<PublishInformation> copy = CopyIncomming();
      lock (incommingShared)
      {
        // Iterates a copy, because removing from the dictionary while enumerating it would throw.
        foreach (PublishInformation pi in copy)
        {
          if (pi.Type == type)
          {
            incommingShared.Remove(pi.PublishID);
          }
        }
      }
      NotifyReceivedSharedChanged();
    }
    private List<PublishInformation> CopyIncomming()
    {
      List<PublishInformation> copy = new List<PublishInformation>();
      lock (incommingShared)
      {
        copy.AddRange(this.incommingShared.Values);
      }
      return copy;
    }
    internal PublishInformation FindPublishInformation(string publishID)
    {
      lock (incommingShared)
      {
        if (incommingShared.ContainsKey(publishID))
        {
          return incommingShared[publishID];
        }
      }
      return null;
    }
    #endregion
    internal bool StartDownload(string publishID)
    {
      PublishInformation pmsg = FindPublishInformation(publishID);
      // True only when the publish is known and AddNewTask returns a positive value.
      return pmsg != null && Tasks.TransferService.TheTransferService.AddNewTask(pmsg) > 0;
    }
    private void LoadIncomming()
    {
    }
    internal void SaveIncomming()
    {
    }
  }
}
