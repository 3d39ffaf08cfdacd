/*
 * Wraps a Dictionary so that every read and write runs under one private lock, letting several
 * threads share it. Add keeps the first value stored for a key and ignores later ones, while the
 * indexer setter overwrites. The indexer getter behaves like Dictionary's, throwing for a missing
 * key, so TryGetValue is the way to probe.
 */
using System.Collections.Generic;

namespace fastJSON
{
    /// <summary>
    /// 一个线程安全的键值对存储类，简化TryGet和TryAdd逻辑
    /// </summary>
    /// <typeparam name="TKey">标识类型</typeparam>
    /// <typeparam name="TValue">存储内容的类型，可以是引用或值类型，值类型应确保可空</typeparam>
    internal sealed class SafeDictionary<TKey, TValue>
    {
        /// <summary>
        /// The lock object is private, so no outside code can lock on it.
        /// </summary>
        private readonly object _Padlock = new object();
        private readonly Dictionary<TKey, TValue> _Dictionary;

        /// <summary>
        /// 对象初始化
        /// </summary>
        /// <param name="capacity"></param>
        public SafeDictionary(int capacity)
        {
            // The capacity only presizes the storage; more entries can still be added.
            _Dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public SafeDictionary()
        {
            _Dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// 获取指定标识的值，若未获取，返回为默认值
        /// </summary>
        /// <param name="key">标识</param>
        /// <param name="value">返回的值</param>
        /// <returns>是否存在</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_Padlock)
            {
                // When the key is absent, value is set to the default of TValue and false is
                // returned.
                return _Dictionary.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// 已加入的值的长度
        /// </summary>
        public int Count
        {
            get
            {
                lock (_Padlock)
                {
                    return _Dictionary.Count;
                }
            }
        }

        /// <summary>
        /// 给字典赋值或修改
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            get
            {
                lock (_Padlock)
                {
                    return _Dictionary[key];
                }
            }
            set
            {
                lock (_Padlock)
                {
                    _Dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// 将键值对增加到字典
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            lock (_Padlock)
            {
                // The check and the add run under one lock, so two threads adding the same key
                // cannot both insert it.
                if (_Dictionary.ContainsKey(key) == false)
                    _Dictionary.Add(key, value);
            }
        }
    }
}
