namespace Dalrarel.renbeRo.Core.ActivePeers
{
    /// <summary>
    /// 在线用户变动的观察者
    /// ActivePeerService在它的消息线程上调用
    /// </summary>
    interface IActivePeerObserver
    {
        /// <summary>
        /// 有新的在线用户加入
        /// </summary>
        void OnActivePeerChanged();
    }
}
