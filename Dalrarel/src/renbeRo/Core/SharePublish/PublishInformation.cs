/*
 * Collects one received publish and every peer that offered it, keyed by an ID derived from the
 * file hash and piece length. The same file announced by several peers therefore becomes one entry
 * whose peer list grows.
 */
using System;
using System.Collections.Generic;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  /// <summary>
  /// 接收到的发布资料保存的地方
  /// </summary>
  class PublishInformation
  {
    internal PublishInformation(PeerInfo pi, MPublish mpub)
    {
      Peers = new List<PeerInfo>();
      ReceivedTime = DateTime.Now;
      AddPeerInfo(pi);
      Publish = mpub;
      PublishID = Hash.GetPublishID(mpub.FileHash, mpub.PieceLength);
    }

    /// <summary>
    /// Duplicates are decided by PeerID alone, so a second offer from the same peer with new ports
    /// keeps the old record.
    /// </summary>
    internal void AddPeerInfo(PeerInfo pi)
    {
      lock (Peers)
      {
        foreach (PeerInfo i in Peers)
        {
          if (i.PeerID == pi.PeerID)
          {//重复了
            return;
          }
        }
        Peers.Add(pi);
      }
    }

    internal void AddType(PublishType type)
    {
      // Writes into the stored MPublish itself, so Type and Publish.Type always agree.
      Publish.Type = Publish.Type | type;
    }
    internal bool IncludeType(PublishType type)
    {
      // True only when every bit of type is set; asking for two flags at once fails if only one
      // was received.
      return (Publish.Type & type) == type;
    }

    internal string PublishID { get; private set; }
    internal List<PeerInfo> Peers { get; private set; }
    internal PublishType Type { get { return Publish.Type; } }
    internal MPublish Publish { get; private set; }
    internal DateTime ReceivedTime { get; private set; }
  }
}
