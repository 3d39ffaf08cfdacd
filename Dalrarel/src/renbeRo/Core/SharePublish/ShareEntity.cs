using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  /// <summary>
  /// 本机共享的一个文件及其HASH
  /// </summary>
  class ShareEntity
  {
    /// <summary>
    /// 数据块的大小
    /// </summary>
    internal const int DEFAULT_PIECE_LENGTH = 1024 * 1024;

    internal ShareEntity(string filename)
    {
      EntityInfo = new FileInfo(filename);
      PieceLength = DEFAULT_PIECE_LENGTH;
      FileHash = string.Empty;
      PiecesHash = new string[0];
      Keywords = string.Empty;
      Comments = string.Empty;
    }

    internal FileInfo EntityInfo { get; private set; }
    /// <summary>
    /// 整个文件的HASH
    /// </summary>
    internal string FileHash { get; set; }
    /// <summary>
    /// 每个数据块的HASH
    /// </summary>
    internal string[] PiecesHash { get; set; }
    internal int PieceLength { get; private set; }
    internal string Keywords { get; set; }
    internal string Comments { get; set; }
  }

  /// <summary>
  /// 计算共享文件的HASH，完成后通知
  /// </summary>
  class StreamSHA
  {
    private ShareEntity shareEntity;
    private IHashCompleteNotify notify;

    /// <summary>
    /// 在线程池中计算
    /// </summary>
    internal StreamSHA(ShareEntity entity, bool runAsync, IHashCompleteNotify completeNotify)
    {
      shareEntity = entity;
      notify = completeNotify;
      ThreadPool.QueueUserWorkItem(state => Compute());
    }

    private void Compute()
    {
      try
      {
        List<string> pieceHashs = new List<string>();
        using (FileStream fs = new FileStream(shareEntity.EntityInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          shareEntity.FileHash = Hash.CalculateHash(fs, shareEntity.PieceLength, pieceHashs);
        }
        shareEntity.PiecesHash = pieceHashs.ToArray();
        shareEntity.EntityInfo.Refresh();
        notify.HashCompleted(shareEntity);
      }
      catch (Exception ex)
      {
        RenbeRoLog.Log(Module.SharePublish, LogType.Error, ex);
      }
    }
  }
}
