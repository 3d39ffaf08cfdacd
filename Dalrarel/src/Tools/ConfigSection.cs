/*
 * Holds the keys of one named section of the XML configuration in memory, reads them from that XML
 * and writes them back to it, and tracks whether anything changed. Keys are looked up by name
 * without regard to case, and adding a key under an existing name replaces the old key. Load and
 * Save handle only the key elements; the enclosing section element is read and written by the
 * caller. The section's changed flag is combined with each key's own flag, so edits made through a
 * key's Data also count as changes to the section.
 */
using System;
using System.Xml;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 配置文件中的一个区段
    /// </summary>
    internal class ConfigSection 
        : System.Collections.CollectionBase
    {

        /// <summary>
        /// The section starts unchanged; only adding or deleting keys raises the flag.
        /// </summary>
        internal ConfigSection(string ASectionName)
        {
            MSectionName = ASectionName;
            m_SectionChanged = false;
        }
        /// <summary>
        /// 区段的名称
        /// </summary>
        internal string SectionName
        {
            get { return MSectionName; }
        }

        /// <summary>
        /// 向列表中添加一个键，并返回这个键
        /// </summary>
        internal Key AddNewKey(Key k)
        {
            // Removing first keeps key names unique, so the replacing key is appended at the end
            // of the list and Save writes it last.
            Delete(k.KeyName); //删除原来的同名键
            List.Add(k);
            m_SectionChanged = true;
            return k;
        }
        /// <summary>
        /// 添加一个字符串键
        /// </summary>
        internal Key AddKey(string name, string v)
        {
            return AddNewKey(new Key(name, v));
        }
        /// <summary>
        /// 添加一个布尔型键
        /// </summary>
        internal Key AddKey(string name, bool v)
        {
            return AddNewKey(new Key(name, v));
        }
        /// <summary>
        /// 添加一个日期型键
        /// </summary>
        internal Key AddKey(string name, DateTime v)
        {
            return AddNewKey(new Key(name, v));
        }
        /// <summary>
        /// 添加一个整数型键
        /// </summary>
        internal Key AddKey(string name, Int64 v)
        {
            return AddNewKey(new Key(name, v));
        }
        /// <summary>
        /// 添加一个浮点数型键
        /// </summary>
        internal Key AddKey(string name, double v)
        {
            return AddNewKey(new Key(name, v));
        }
        internal Key AddKey(string name, byte[] v)
        {
            return AddNewKey(new Key(name, v));
        }
        /// <summary>
        /// 删除一个键
        /// </summary>
        internal bool Delete(string keyName)
        {
            Key k = this.FindKey(keyName);
            if (k != null)
            {
                List.Remove(k);
                m_SectionChanged = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 搜索一个键
        /// </summary>
        internal Key FindKey(string name)
        {
            foreach (Key k in List)
            {
                // Both sides are upper-cased, so "Width" and "WIDTH" name the same key.
                if (k.KeyName.ToUpper().Equals(name.ToUpper()))
                {
                    return k;
                }
            }
            return null;
        }
        internal bool Load(XmlTextReader xr)
        {
            // A self-closing section element produces no EndElement node, so reading on from here
            // would consume the next section's content.
            if (xr.IsEmptyElement) return true;  //没有键的区段
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if (xr.Name.Equals("key"))
                    {
                        string name = xr.GetAttribute("name");
                        string type = xr.GetAttribute("type");
                        string v = xr.GetAttribute("value");
                        // A key element missing any of the three attributes is skipped. So is a
                        // key whose type CreateKey does not recognise, because CreateKey then
                        // returns null.
                        if (name != null && type != null && v != null)
                        {
                            Key k = Key.CreateKey(name, type, v);
                            if (k != null)
                            {
                                // Loading goes through AddNewKey, which raises the changed flag;
                                // the caller resets that flag after the whole file has been read.
                                this.AddNewKey(k);
                            }
                        }
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement)
                {
                    // The first EndElement is taken as the end of this section. Key elements
                    // written by Save carry only attributes, so they are written self-closing and
                    // produce no EndElement of their own.
                    return true;
                }
            }
            // Reaching the end of input before the section's end tag returns false.
            return false;
        }
        internal bool Save(XmlTextWriter xw)
        {
            foreach (Key k in List)
            {
                xw.WriteStartElement("key");
                xw.WriteAttributeString("name", k.KeyName);
                xw.WriteAttributeString("type", k.FieldTypeAsString);
                xw.WriteAttributeString("value", k.DataAsString);
                xw.WriteEndElement();
            }
            return true;
        }
        //区段的名称
        private string MSectionName;
        //区段是否发生了改变
        private bool m_SectionChanged;
        /// <summary>
        /// 区段是否发生了改变
        /// </summary>
        internal bool SectionChanged
        {
            get
            {
                // The section counts as changed if its own flag is set or if any of its keys has
                // changed.
                if (m_SectionChanged)
                {
                    return true;
                }
                foreach (Key k in List)
                {
                    if (k.KeyChanged)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // Sets the section and every key to the same value, so setting false after a save
                // marks everything as saved.
                m_SectionChanged = value;
                foreach (Key k in List)
                {
                    k.KeyChanged = value;
                }
            }
        }
    }
}
