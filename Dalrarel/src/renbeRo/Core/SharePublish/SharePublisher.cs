using System.Collections.Generic;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  /// <summary>
  /// 共享发布通道的消息处理器
  /// </summary>
  class SharePublisher : MessageProcessor
  {
    /// <summary>
    /// 搜索发给最近多少秒内活动的节点
    /// </summary>
    const int SEARCH_ACTIVE_SECONDS = 3600;

    private ShareManager shareManager;

    internal SharePublisher(string shareFolder, string downloadFolder, RenbeRoGate gate)
      : base(gate, Channel.SharePublisher)
    {
      logModule = Module.SharePublish;
      DownloadFolder = downloadFolder;
      shareManager = new ShareManager(this, shareFolder);
    }

    internal string DownloadFolder { get; private set; }

    protected override void ProcessMessage(Message message)
    {
      switch (message.ID)
      {
        case MessageID.SP_GET_PUBLISH:
          shareManager.ProcessGet(message as MGetPublish);
          break;
        case MessageID.SP_SEARCH_PUBLISH:
          MSearch search = message as MSearch;
          if (search != null)
          {
            shareManager.ProcessSearch(search);
          }
          break;
        case MessageID.SP_PUBLISH:
          MPublish publish = message as MPublish;
          if (publish != null && publish.Connection != null)
          {
            //发布者的地址以实际收到的为准
            publish.PeerIP = publish.Connection.RemoteIP;
            shareManager.OnReceivePublish(publish);
          }
          break;
      }
    }

    /// <summary>
    /// 把搜索发给在线用户，返回发出的个数
    /// </summary>
    internal int Search(MSearch sMsg)
    {
      List<PeerInfo> peers = renbeRoGate.GetMostActivePeers(SEARCH_ACTIVE_SECONDS);
      foreach (PeerInfo pi in peers)
      {
        DirectSend(pi.IP, pi.UDPPort, sMsg);
      }
      Log(string.Format("搜索\"{0}\"发给了{1}个在线用户", sMsg.KeyWords, peers.Count));
      return peers.Count;
    }
  }
}
