/*
 * Holds one typed configuration value: a name, a type tag and the value, boxed as string, bool,
 * DateTime, Int64, double or byte array. CreateKey builds a key from the name, type and value
 * strings of the XML file, and FieldTypeAsString and DataAsString give those strings back for
 * saving, so the six type names in CreateKey and FieldTypeToString must match. Int32 and float
 * values are widened to Int64 and double on the way in, so readers need to test for only those two
 * types. The Data setter enforces the key's type and marks the key as changed.
 */
using System;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 配置文件中的一个键值
    /// </summary>
    internal class Key
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, string s)
            : this(name)
        {
            m_FieldType = KeyFieldType.typeString;
            m_Data = s;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, bool b)
            : this(name)
        {
            m_FieldType = KeyFieldType.typeBool;
            m_Data = b;

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, DateTime dt)
            : this(name)
        {
            m_FieldType = KeyFieldType.typeDateTime;
            m_Data = dt;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, int i)
            : this(name, (long)i)
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, long l)
            : this(name)
        {
            // Int32 values also arrive here through the int constructor, so integer keys always
            // hold Int64.
            m_FieldType = KeyFieldType.typeInteger;
            m_Data = l;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, float f)
            : this(name, (double)f)
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, double d)
            : this(name)
        {
            // float values also arrive here through the float constructor, so float keys always
            // hold double.
            m_FieldType = KeyFieldType.typeFloat;
            m_Data = d;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        internal Key(string name, byte[] b)
            : this(name)
        {
            m_FieldType = KeyFieldType.typeBinary;
            m_Data = b;
        }
        /// <summary>
        /// 根据指定的类型创建键
        /// </summary>
        /// <param name="name">键名</param>
        /// <param name="type">数据类型</param>
        /// <param name="v">数据</param>
        internal static Key CreateKey(string name, string type, string v)
        {
            Key k = null;
            // Type names are matched exactly and case-sensitively; any other name returns null,
            // and ConfigSection.Load skips such keys.
            if (type.Equals("string"))
            {
                k = new Key(name, v);
            }
            else if (type.Equals("bool"))
            {
                // Only "true" in any letter case gives true; every other text, such as "yes" or
                // "1", gives false.
                k = new Key(name, v.ToUpper().Equals("TRUE"));
            }
            else if (type.Equals("datetime"))
            {
                // DateTime.MinValue is passed as the fallback argument.
                k = new Key(name, GT.StringToDateTimeDef(v, DateTime.MinValue));
            }
            else if (type.Equals("integer"))
            {
                k = new Key(name, GT.StringToIntDef(v, 0L));
            }
            else if (type.Equals("float"))
            {
                k = new Key(name, GT.StringToFloatDef(v, 0F));
            }
            else if (type.Equals("binary"))
            {
                k = new Key(name, GT.HexToBytes(v));
            }
            return k;
        }
        /// <summary>
        /// 键名称
        /// </summary>
        internal string KeyName
        {
            get
            {
                return m_KeyName;
            }
        }

        private Key(string name)
        {
            m_KeyName = name;
            // A new key starts unchanged; only the Data setter raises the flag, and the owners
            // reset it after loading or saving.
            m_KeyChanged = false;
        }
        /// <summary>
        /// 数据类型
        /// </summary>
        internal KeyFieldType FieldType
        {
            get
            {
                return m_FieldType;
            }
        }
        internal static string FieldTypeToString(KeyFieldType t)
        {
            switch (t)
            {
                case KeyFieldType.typeString: return "string";
                case KeyFieldType.typeBool: return "bool";
                case KeyFieldType.typeDateTime: return "datetime";
                case KeyFieldType.typeInteger: return "integer";
                case KeyFieldType.typeFloat: return "float";
                case KeyFieldType.typeBinary: return "binary";
                default:
                    // Any other value gives "unknow", a name CreateKey does not accept, so such a
                    // key would not load back.
                    return "unknow";
            }
        }
        /// <summary>
        /// 获得字符串形式的键类型
        /// </summary>
        internal string FieldTypeAsString
        {
            get
            {
                return FieldTypeToString(m_FieldType);
            }
        }
        /// <summary>
        /// 获取或设置数据
        /// </summary>
        internal object Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                // A value is accepted only when it matches the key's type, except that Int32 is
                // also accepted for integer keys and float for float keys.
                if (((m_FieldType == KeyFieldType.typeString) && (value is string)) ||
                    ((m_FieldType == KeyFieldType.typeBool) && (value is bool)) ||
                    ((m_FieldType == KeyFieldType.typeDateTime) && (value is DateTime)) ||
                    ((m_FieldType == KeyFieldType.typeInteger) && ((value is Int64) || (value is Int32))) ||
                    ((m_FieldType == KeyFieldType.typeFloat) && ((value is Double) || (value is float))) ||
                    ((m_FieldType == KeyFieldType.typeBinary) && (value is byte[])))
                {
                    // Widening keeps the stored types to Int64 and double: setting the Int32 5
                    // stores 5L.
                    if (value is Int32)
                    {
                        m_Data = (long)(Int32)value;
                    }
                    else if (value is float)
                    {
                        m_Data = (double)(float)value;
                    }
                    else
                    {
                        m_Data = value;
                    }
                    // The flag is raised even when the new value equals the old one.
                    m_KeyChanged = true;
                }
                else
                {
                    // A value of another type, such as a string for an integer key, throws with
                    // both type names in the message.
                    string msg =
                        "设置的键值的数据类型与原来的数据类型不一致: " + value.GetType().FullName + "!=" + m_Data.GetType().FullName;
                    throw new Exception(msg);
                }
            }
        }
        /// <summary>
        /// 字符串形式的键值
        /// </summary>
        internal string DataAsString
        {
            get
            {
                switch (m_FieldType)
                {
                    case KeyFieldType.typeString: return (string)m_Data;
                    // Writes lower-case "true" or "false", which CreateKey reads back correctly.
                    case KeyFieldType.typeBool: return (bool)m_Data ? "true" : "false";
                    // Uses the same format as Configuration.SetDateTime, so fractional seconds are
                    // not kept.
                    case KeyFieldType.typeDateTime: return ((DateTime)m_Data).ToString("yyyy-MM-dd HH:mm:ss");
                    case KeyFieldType.typeInteger: return ((Int64)m_Data).ToString();
                    case KeyFieldType.typeFloat: return ((double)m_Data).ToString();
                    case KeyFieldType.typeBinary: return GT.BytesToHex((byte[])m_Data);
                    // An unknown type tag writes "empty".
                    default: return "empty";
                }
            }
        }
        private string m_KeyName;  //键名称
        private KeyFieldType m_FieldType; //数据类型
        private object m_Data; //数据
        private bool m_KeyChanged; //是否被改变过
        /// <summary>
        /// 键是否已发生改变
        /// </summary>
        internal bool KeyChanged
        {
            get
            {
                return m_KeyChanged;
            }
            set
            {
                // A plain flag; ConfigSection and Configuration set it on all keys at once.
                m_KeyChanged = value;
            }
        }
    }
}
