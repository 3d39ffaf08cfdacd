/*
 * Holds the peer record, the byte conversion for messages, and the type filter that
 * deserialization goes through. Serializer pairs a BinaryFormatter with MessageBinder, so every
 * type named in an incoming stream must pass MessageBinder.IsAllowed or deserialization fails with
 * SerializationException. Serializer keeps one reusable MemoryStream, so one instance cannot serve
 * two calls at once.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core
{
  /// <summary>
  /// 用户信息对象
  /// </summary>
  internal class PeerInfo
  {
    internal PeerInfo(string peerID)
    {
      PeerID = peerID;
      // CreateTime is wall-clock time from DateTime.Now, while ActiveTime is taken from
      // GT.TickCountInSecond.
      CreateTime = DateTime.Now;
      ActiveTime = GT.TickCountInSecond;
    }
    /// <summary>
    /// 从同步消息初始化节点ID
    /// </summary>
    /// <param name="newID"></param>
    internal void InitializePeerID(string newID)
    {
      PeerID = newID;
    }

    internal readonly DateTime CreateTime;

    /// <summary>
    /// 节点ID
    /// </summary>
    internal string PeerID { get; set; }
    /// <summary>
    /// 活跃的节点名称
    /// </summary>
    internal string PeerName { get; set; }
    /// <summary>
    /// 自定义的节点名称
    /// </summary>
    internal string CustomName { get; set; }
    /// <summary>
    /// 本地IP
    /// </summary>
    internal string LocalIP { get; set; }
    /// <summary>
    /// 现在的IP
    /// </summary>
    internal string IP { get; set; }
    /// <summary>
    /// UDP端口
    /// </summary>
    internal int UDPPort { get; set; }
    /// <summary>
    /// TCP端口
    /// </summary>
    internal int TCPPort { get; set; }
    /// <summary>
    /// 相对系统开机时间的不活跃时间
    /// </summary>
    internal int ActiveTime { get; set; }
    /// <summary>
    /// 是否已经验证过ID
    /// </summary>
    internal bool Verified { get; set; }
  }

  class Serializer
  {
    private BinaryFormatter bFormatter = new BinaryFormatter();
    private MemoryStream memoryBuffer = new MemoryStream();

    internal Serializer()
    {
      bFormatter.Binder = new MessageBinder();
    }
    internal byte[] ToBytes(Message msg)
    {
      // Length and position are reset so bytes from the previous call never leak into this one.
      // ToArray returns a copy, so later reuse of the buffer does not change the result.
      memoryBuffer.SetLength(0);
      memoryBuffer.Position = 0;
      bFormatter.Serialize(memoryBuffer, msg);
      return memoryBuffer.ToArray();
    }
    internal Message FromBytes(byte[] bytes)
    {
      memoryBuffer.SetLength(0);
      memoryBuffer.Position = 0;
      // The input is copied into the shared buffer and rewound before reading. A null array throws
      // at bytes.Length, and a stream whose root object is not a Message fails at the cast.
      memoryBuffer.Write(bytes, 0, bytes.Length);
      memoryBuffer.Position = 0;
      return (Message)bFormatter.Deserialize(memoryBuffer);
    }
  }

  /// <summary>
  /// 只允许反序列化消息所需的类型
  /// </summary>
  class MessageBinder : SerializationBinder
  {
    private static readonly string[] allowedGenerics = new string[]
    {
      "System.Collections.Generic.List`1",
      "System.Collections.Generic.Dictionary`2",
      "System.Collections.Generic.KeyValuePair`2",
      "System.Collections.Generic.GenericEqualityComparer`1",
      "System.Collections.Generic.ObjectEqualityComparer`1",
      "System.Collections.Generic.EnumEqualityComparer`1",
      "System.Nullable`1"
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
      // Type.GetType with false returns null for unknown types instead of throwing, and that null
      // leads to the same SerializationException as a refused type.
      Type type = Type.GetType(typeName + ", " + assemblyName, false);
      if (type == null || !IsAllowed(type))
      {
        throw new SerializationException("Type not allowed: " + typeName);
      }
      return type;
    }

    /// <summary>
    /// Recurses through element types and generic arguments. Dictionary&lt;string,
    /// List&lt;int&gt;&gt; passes because Dictionary`2 and List`1 are listed and string and int are
    /// allowed. A generic definition not in allowedGenerics fails whatever its arguments.
    /// </summary>
    private static bool IsAllowed(Type type)
    {
      if (type.IsArray)
      {
        return IsAllowed(type.GetElementType());
      }
      if (type.IsGenericType)
      {
        if (Array.IndexOf(allowedGenerics, type.GetGenericTypeDefinition().FullName) < 0)
        {
          return false;
        }
        foreach (Type arg in type.GetGenericArguments())
        {
          if (!IsAllowed(arg))
          {
            return false;
          }
        }
        return true;
      }
      if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
        || type == typeof(TimeSpan) || type == typeof(decimal) || type == typeof(Guid))
      {
        return true;
      }
      // Any other type passes only if its namespace starts with "Dalrarel."; types with no
      // namespace are refused.
      return type.Namespace != null && type.Namespace.StartsWith("Dalrarel.");
    }
  }
}
