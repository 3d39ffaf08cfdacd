/*
 * Defines the three share-publishing messages that travel through the gate. Each constructor
 * stamps its MessageID and the SharePublisher channel, so Gate dispatch routes them to the
 * SharePublisher processor without further setup. They are serializable and sit in a Dalrarel
 * namespace, which MessageBinder requires for them to be deserialized.
 */
using System;
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  [Serializable]
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class MGetPublish : Message
  {
    public MGetPublish()
    {
      ID = MessageID.SP_GET_PUBLISH;
      Channel = Channel.SharePublisher;
    }
    /// <summary>
    /// ShareManager.ProcessGet treats PublishTime and TransferStartTime as requested only when
    /// their year is after 1999, so leaving either at default(DateTime) skips that part.
    /// </summary>
    public PublishType Type { get; set; }
    /// <summary>
    /// 终端对端最后一次发布发布时间
    /// </summary>
    public DateTime PublishTime { get; set; }
    /// <summary>
    /// 获取TransferStartTime后面的传输任务
    /// </summary>
    public DateTime TransferStartTime { get; set; }
  }

  [Serializable]
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class MSearch : Message
  {
    public MSearch()
    {
      ID = MessageID.SP_SEARCH_PUBLISH;
      Channel = Channel.SharePublisher;
    }
    /// <summary>
    /// Holds flags; ProcessSearch tests the FileName, StreamKeywords and StreamComment bits in that
    /// order.
    /// </summary>
    public SearchPoint Point { get; set; }
    public string KeyWords { get; set; }
    public string FileType { get; set; }
  }

  [Serializable]
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class MPublish : Message
  {
    public MPublish()
    {
      ID = MessageID.SP_PUBLISH;
      Channel = Channel.SharePublisher;
    }
    /// <summary>
    /// Holds flags; PublishInformation.AddType ORs later types into this field.
    /// </summary>
    public PublishType Type { get; set; }
    public string Name { get; set; }
    public string FileHash { get; set; }
    public long Size { get; set; }
    public int PieceLength { get; set; }
    /// <summary>
    /// Per-piece hashes; ShareManager never sends a publish whose array is null or empty.
    /// </summary>
    public string[] PiecesHash { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime LastAccessTime { get; set; }
    public DateTime WriteTime { get; set; }
    public string Keywords { get; set; }
    public string Description { get; set; }
    //MPeer属性
    public string PeerID { get; set; }
    /// <summary>
    /// Together with PeerID, PeerUDP and PeerTCP, this identifies the publishing node and becomes
    /// the PeerInfo that OnReceivePublish attaches to the publish.
    /// </summary>
    public string PeerIP { get; set; }
    public int PeerUDP { get; set; }
    public int PeerTCP { get; set; }
  }
}
