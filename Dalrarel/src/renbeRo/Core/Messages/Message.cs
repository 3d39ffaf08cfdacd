/*
 * Abstract serializable base for messages, carrying the channel and message ID used for routing;
 * the Connection field is left out of serialization and may be null.
 */
using System;

namespace Dalrarel.renbeRo.Core.Messages
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class Message
    {
        public Message()
        {
        }

        /// <summary>
        /// 消息对应的通道
        /// </summary>
        internal Channel Channel { get; set; }

        /// <summary>
        /// 消息的编号
        /// </summary>
        internal MessageID ID { get; set; }

        /// <summary>
        /// 消息对应的连接
        /// 这个属性时可以为空的。
        /// </summary>
        [NonSerialized]
        internal Connection Connection;

    }
}
