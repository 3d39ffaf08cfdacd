/*
 * Routes traffic between network connections and the message processors, which are keyed by
 * channel. Connection events arrive through ConnectionEstablished, DataReceived and
 * ConnectionClosed. DataReceived deserializes bytes with one shared Serializer and holds back
 * every message from an unverified connection except MInitialize. After a protocol version check
 * it marks the connection verified and hands task connections to the transfer service. Verified
 * traffic and DirectReceive traffic go to DispatchReceivedMessage, which looks up the processor
 * for the message channel. AddMessageProcessor must register the ActivePeerService before any
 * connection is established, because the handshake is sent through it.
 */
using System;
using System.Collections.Generic;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.Messages;
using Dalrarel.renbeRo.Core.Connections;
using Dalrarel.renbeRo.Core.SystemMessages;
using Dalrarel.renbeRo.Tools;

namespace Dalrarel.renbeRo.Core
{
  /// <summary>
  /// 所有会话的连接管理
  /// </summary>
  internal class Gate : RenbeRoGate, IDisposable
  {
    /// <summary>
    /// One processor per channel: the first one registered for a channel wins and later ones are
    /// ignored. This dictionary is locked both when a processor is added and while a message is
    /// delivered.
    /// </summary>
    private Dictionary<Channel, MessageProcessor> msgProcessors = new Dictionary<Channel, MessageProcessor>();
    private IDirectPort directPort = null;
    private ActivePeerService apService = null;
    private SharePublish.SharePublisher sharePublisher = null;
    private Tasks.TransferService transferService = null;

    /// <summary>
    /// 活动连接
    /// </summary>
    private List<Connection> connections = new List<Connection>();
    private Dictionary<string, Peer> peers = new Dictionary<string, Peer>();

    private Serializer descrializer = new Serializer();

    #region 初始化 sets
    /// <summary>
    /// 内部构造器
    /// </summary>
    internal Gate()
    {
    }

    internal void AddMessageProcessor(MessageProcessor msgProcesor)
    {
      lock (msgProcessors)
      {
        if (!msgProcessors.ContainsKey(msgProcesor.ChannelID))
        {
          msgProcessors.Add(msgProcesor.ChannelID, msgProcesor);
        }
        else
        {
          // A duplicate channel returns here, so the typed fields below keep pointing at the first
          // processor.
          return;
        }
      }
    
      // Keeps typed references to the three known processor kinds so the handshake, peer queries
      // and task connections can reach them directly.
      if (msgProcesor is ActivePeers.ActivePeerService)
      {
        apService = msgProcesor as ActivePeers.ActivePeerService;
      }
      else if (msgProcesor is SharePublish.SharePublisher)
      {
        sharePublisher = msgProcesor as SharePublish.SharePublisher;
      }
      else if (msgProcesor is Tasks.TransferService)
      {
        transferService = msgProcesor as Tasks.TransferService;
      }
    }

    /// <summary>
    /// 挂接直连消息处理器
    /// 利用这个可以自定义直连消息处理器
    /// </summary>
    /// <param name="dPort">直连消息处理器</param>
    internal void HookDirectPort(IDirectPort dPort)
    {
      directPort = dPort;
    }
    #endregion

    #region 联系用
    /// <summary>
    /// Prunes as it reads: under the connections lock, every entry that is not a connected
    /// MagicUdpConnection is removed, including any other Connection type. Only connected ones are
    /// returned, in a new list the caller may change freely.
    /// </summary>
    public List<Connection> GetEstablishedConnections()
    {
      List<Connection> established = new List<Connection>();
      List<Connection> killed = new List<Connection>();
      lock (connections)
      {
        foreach (Connection c in connections)
        {
          MagicUdpConnection magicConnection = c as MagicUdpConnection;
          if (magicConnection != null)
          {
            if (magicConnection.IsConnected)
            {
              established.Add(c);
            }
            else
            {
              //目前只有MagicUdpConnection有这种情况
              //删除非连接的联系对象
              killed.Add(c);
            }
          }
          else
          {//目前只有MagicUdpConnection有这种情况
            killed.Add(c);
          }
        }

        //清除死连接对象
        foreach (Connection c in killed)
        {
          // Removal happens after the scan because changing a List while enumerating it with
          // foreach throws.
          connections.Remove(c);
        }
      }
      return established;
    }

    /// <summary>
    /// 检验消息路由，并交付到已经注册的消息处理器
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    private bool DispatchReceivedMessage(Message message)
    {
      // Input runs while this lock is held, so a slow processor delays every other delivery and
      // any AddMessageProcessor call. Returns false when no processor owns the channel.
      lock (msgProcessors)
      {
        if (msgProcessors.ContainsKey(message.Channel))
        {
          msgProcessors[message.Channel].Input(message);
          return true;
        }
      }
      return false;
    }
    #endregion

    #region RenbeRoGate 接口方法
    public Connection ConnectTo(ConnectionType connectionType, string ipHost, int port)
    {
      Connection connection = null;
      switch (connectionType)
      {
        case ConnectionType.MagicUdpConnection:
          RenbeRoLog.Log(Module.Communication, LogType.Hint, string.Format("准备连接 {0}", ipHost));
          break;
        case ConnectionType.TCPConnection:
        case (ConnectionType.MagicUdpConnection | ConnectionType.TCPConnection):
        case ConnectionType.BlueToothConnection:
          break;
      }
      return connection;
    }

    /// <summary>
    /// Linear search by peer ID that returns the first match or null. Monitor locks are re-entrant,
    /// so calling this while already holding the connections lock, as ConnectionEstablished does,
    /// does not deadlock.
    /// </summary>
    private Connection FindConnectionByPeerID(string peerid)
    {
      lock (connections)
      {
        foreach (Connection c in connections)
        {
          if (c.Peer.PeerID == peerid)
          {
            return c;
          }
        }
      }
      return null;
    }

    public void ConnectionEstablished(Connection connection)
    {
      // This first check avoids sending a second handshake to a peer that already has a listed
      // connection.
      if (FindConnectionByPeerID(connection.Peer.PeerID) == null)
      {
        // The MInitialize carries this node's identity, ports and protocol versions; the far side
        // checks them in its own DataReceived.
        MPeer myInfo = ActivePeerService.TheActivePeerService.MyPeerInfo;
        MInitialize init = new MInitialize();
        init.PeerID = myInfo.InstanceID;
        init.UDPPort = myInfo.ServicePort;
        init.TCPPort = myInfo.ExtServicePort;
        init.ApplicationVersion = GT.AssemblyVersion.ToString();
        init.ProtocolVersion = Constants.PROTOCOL_VERSION;
        init.CompatiblePV = Constants.COMPATIBLE_PROTOCOL_VERSIOIN;
        //先发送协议版本消息，验证全才继续后面的处理
        apService.SendMessageOut(connection, init);

        lock (connections)
        {
          //检查与加入在同一把锁里，同一用户的连接只加入一次
          if (FindConnectionByPeerID(connection.Peer.PeerID) == null)
          {
            connections.Add(connection);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing when no connection for this peer ID is listed.
    /// </summary>
    public void ConnectionClosed(Connection connection)
    {
      Connection oldConnection = FindConnectionByPeerID(connection.Peer.PeerID);
      if (oldConnection != null)
      {
        lock (connections)
        {
          connections.Remove(connection);
        }
      }
    }

    public void DataReceived(Connection connection, byte[] data)
    {
      Message message = null;
      // The Serializer reuses one MemoryStream and formatter for every call, so callers must take
      // this lock in turn. A null result means the bytes gave no message, and they are dropped.
      lock (descrializer)
      {
        message = descrializer.FromBytes(data);
        if (message == null)
        {
          return;
        }
        message.Connection = connection;
      }

      // Verified is set only below, after a valid MInitialize, so an unverified connection never
      // reaches a processor.
      if (connection.Verified)
      {
        DispatchReceivedMessage(message);
      }
      else
      {
        MInitialize init = message as MInitialize;
        if (init != null)
        {
          // A failed version check, or a connection without a Peer, ends the connection instead of
          // verifying it.
          if (!CheckProtocolVersion(init.ProtocolVersion,init.CompatiblePV)
            || connection.Peer == null
          )
          {
            connection.Disconnect();
            return;
          }
          connection.Verified = true;
          // The peer ID and ports from the handshake overwrite what was known about the remote
          // peer.
          connection.Peer.InitializePeerID(init.PeerID);
          connection.Peer.UDPPort = init.UDPPort;
          connection.Peer.TCPPort = init.TCPPort;
          RenbeRoLog.Log(Module.System, LogType.Hint, string.Format("已经建立与{0}的连接", init.PeerID));
          // Only task connections get extra handling, which requires the TransferService to have
          // been registered.
          switch (connection.Purpose)
          {
            case ConnectPurpose.Task:
              transferService.TaskConnectionEstablished(connection);
              break;
            case ConnectPurpose.ActivePeers:
            case ConnectPurpose.SharePublish:
            default:
              //不是传输任务的连接，主要连接就暂时发到这里
              
              break;
          }
        }
        else
        {
          // Any other message on an unverified connection is dropped. Once the connection is more
          // than 60000 ms old by Environment.TickCount it is disconnected; e.g. created at 1000
          // and receiving at 62000 gives 61000 > 60000.
          if (Environment.TickCount - connection.CreateTimeTick > 60000)
          {
            //一分钟后关闭此连接
            connection.Disconnect();
          }
        }
      }
    }

    /// <summary>
    /// Accepts the remote version when it equals ours, or when either side's compatibility value
    /// lists the other's version as a base-100 group read from the low end. With a hypothetical
    /// value of 304, the loop tests 304 % 100 = 4, then 3 % 100 = 3, then stops at 0. Pass 0 looks
    /// for the remote version in our list; pass 1 looks for our version in the remote list.
    /// </summary>
    private bool CheckProtocolVersion(int version, int compatibles)
    {
      if (version == Constants.PROTOCOL_VERSION)
      {
        return true;
      }
      int[] vPairs = new int[] { version, Constants.COMPATIBLE_PROTOCOL_VERSIOIN,
        Constants.PROTOCOL_VERSION,compatibles};
      for (int i = 0; i < 2; ++i)
      {
        int low = vPairs[i * 2];
        int hig = vPairs[i * 2 + 1];
        while (hig > 0)
        {
          if (hig%100 == low)
          {
            return true;
          }
          hig /= 100;
        }
      }
      return false;
    }

    public void DirectSend(string ip, int port, byte[] data)
    {
      // Needs HookDirectPort to have been called first, since directPort starts as null.
      directPort.DirectSend(ip, port, data);
    }
    /// <summary>
    /// Unlike DataReceived, this skips the verification gate and dispatches any message that
    /// deserializes.
    /// </summary>
    public void DirectReceive(Connection connection, byte[] data)
    {
      Message message = null;
      lock (descrializer)
      {
        message = descrializer.FromBytes(data);
      }
      if (message == null)
      {
        return;
      }
      message.Connection = connection;
      DispatchReceivedMessage(message);
    }
    #endregion

    /// <summary>
    /// Returns an empty list when no ActivePeerService has been registered.
    /// </summary>
    public List<PeerInfo> GetMostActivePeers(int activeSeconds)
    {
      if (apService != null)
      {
        return apService.GetMostActivePeers(activeSeconds);
      }
      return new List<PeerInfo>();
    }

    /// <summary>
    /// 获取当前已经建立的连接数
    /// </summary>
    public int ConnectionsCount 
    { 
      // Counts every listed connection, including dead ones until GetEstablishedConnections prunes
      // them.
      get { lock (connections) { return connections.Count; } } 
    }

    #region 监控用
    /// <summary>
    /// 总的接收数据量
    /// </summary>
    internal long TotalInBytes { get; private set; }
    /// <summary>
    /// 总的发送数据量
    /// </summary>
    internal long TotalOutBytes { get; private set; }
    #endregion

    #region IDispose Members

    public void Dispose()
    {
    }

    #endregion
  }
}
