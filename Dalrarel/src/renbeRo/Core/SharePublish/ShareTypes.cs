using System;
using System.Collections.Generic;

namespace Dalrarel.renbeRo.Core.SharePublish
{
  /// <summary>
  /// 发布资料的来源(可以组合)
  /// </summary>
  [Flags]
  public enum PublishType : short
  {
    /// <summary>
    /// 对方通过MGetPublish获取的
    /// </summary>
    ByFileGetting = 1,
    /// <summary>
    /// 搜索返回的
    /// </summary>
    ByFileSearching = 2,
    /// <summary>
    /// 对方的传输任务
    /// </summary>
    ByTransferTask = 4,
  }

  /// <summary>
  /// 搜索的位置(可以组合)
  /// </summary>
  [Flags]
  public enum SearchPoint : short
  {
    FileName = 1,
    StreamKeywords = 2,
    StreamComment = 4,
  }

  /// <summary>
  /// 文件HASH计算完成的通知
  /// </summary>
  interface IHashCompleteNotify
  {
    void HashCompleted(ShareEntity shareEntity);
  }

  /// <summary>
  /// 共享变动的观察者
  /// 在HASH线程或SharePublisher的消息线程上调用(AddObserver时在调用线程上)
  /// </summary>
  interface ISharePublishObserver
  {
    /// <summary>
    /// 本机共享的文件(全部的拷贝)
    /// </summary>
    void OnShareEntityUpdated(List<ShareEntity> shares);

    /// <summary>
    /// 收到的其他节点的发布资料(全部的拷贝)，即搜索结果
    /// </summary>
    void OnReceivePublishChanged(List<PublishInformation> pubInfos);
  }
}
