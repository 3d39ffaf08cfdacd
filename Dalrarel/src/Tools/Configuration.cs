/*
 * Reads and writes an XML configuration file made of named sections that hold typed keys; the
 * sections are kept as ConfigSection objects in this collection. Open parses the whole file into
 * memory and Save writes everything back as indented UTF-16 XML. In between, typed getters and
 * setters find or create sections and keys by name without regard to case. Every setter turns its
 * value into the stored text form and passes it back through Key.CreateKey, so the kept value
 * equals what a later read would produce. Changes are tracked by flags on the configuration, on
 * each section and on each key, and Dispose saves only when one of them is set.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 配置文件操作异常
    /// </summary>
    internal class ConfigurationException
        : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        internal ConfigurationException(string msg)
            : base(msg)
        { }
        internal ConfigurationException()
        { }
    }
    /// <summary>
    /// 读写一个XML格式的配置文件
    /// </summary>
    internal class Configuration 
        : System.Collections.CollectionBase
        , IDisposable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="AFilename">配置文件名</param>
        /// <param name="OpenIt">是否打开配置文件</param>
        internal Configuration(string AFilename, bool OpenIt)
        {
            // The name is checked before any file access; a null or empty name throws IOException.
            // With OpenIt false nothing is read and the collection starts empty, so the file is
            // first written by a Save that follows a change.
            m_ConfigChanged = false;
            FXmlFilename = AFilename;
            if ((AFilename == null) || (AFilename.Length == 0))
            {
                throw new System.IO.IOException("无效的配置文件名");
            }
            if (OpenIt)
            {
                // A missing file, a wrong version or unreadable XML all make Open return false,
                // which the constructor turns into a ConfigurationException.
                if (!Open())
                {
                    throw new ConfigurationException("无法打开配置文件" + AFilename);
                }
            }
        }


        /// <summary>
        /// 读取段的列表
        /// </summary>
        private void ReadSections(XmlTextReader xr)
        {
            // Called right after the root element's start tag. Each section element is handed to
            // ConfigSection.Load, which consumes input up to that section's own end tag, so the
            // next EndElement seen here is the root's and ends the read.
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if (xr.Name.Equals("section"))
                    {
                        string name = xr.GetAttribute("name");
                        // A section element without a name attribute is not loaded.
                        if (name != null)
                        {
                            // AddSection merges a repeated section name into the existing section,
                            // so its keys are added there, and a later key with the same name
                            // replaces an earlier one.
                            ConfigSection sect = AddSection(name);
                            sect.Load(xr);
                        }
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// 打开一个XML格式文件，并读取内容
        /// </summary>
        private bool Open()
        {
            FileInfo fi = new FileInfo(FXmlFilename);
            // A missing file returns before the list is cleared, so the in-memory content and the
            // change flags stay as they were.
            if (!fi.Exists) return false;
            XmlTextReader xr = null;
            // Clearing raises m_ConfigChanged through OnClear; the finally block below resets it.
            List.Clear();
            try
            {
                xr = new XmlTextReader(FXmlFilename);
                xr.DtdProcessing = DtdProcessing.Prohibit;
                // Whitespace nodes are dropped, so the reading loops see only elements and end
                // tags.
                xr.WhitespaceHandling = WhitespaceHandling.None;
                while (xr.Read())
                {
                    if ((xr.NodeType == XmlNodeType.Element) && (xr.Name.Equals(RootElementName)))
                    {
                        string ver = xr.GetAttribute("version");
                        // Content is read only when the version attribute matches exactly. Any
                        // other value, or no attribute at all, throws and ends in the catch block,
                        // which leaves the collection empty.
                        if ((ver != null) && (ver.Equals(ConfigFileVersion)))
                        {
                            ReadSections(xr);
                        }
                        else throw new Exception("配置文件版本不正确");
                    }
                }
                return true;
            }
            catch
            {
                // On any failure, nothing that was partly loaded is kept.
                List.Clear();
                return false;
            }
            finally
            {
                if (xr != null) xr.Close();
                // Runs on success and on failure alike, so a configuration that was just opened,
                // or failed to open, reports no change; this also clears the flags that Load
                // raised while adding keys.
                ConfigChanged = false;
            }
        }


        /// <summary>
        /// 将修改的内容保存到指定的文件中
        /// </summary>
        internal bool Save(string filename)
        {
            string fname;
            if (filename == null)
            {
                // Saving to the configuration's own file is skipped when nothing has changed,
                // while saving under another file name always writes.
                fname = FXmlFilename;
                if (!this.ConfigChanged) return true;  //没有修改过
            }
            else fname = filename;
            try
            {
                // Encoding.Unicode writes UTF-16 little-endian text, and an existing file of that
                // name is overwritten.
                XmlTextWriter xw = new XmlTextWriter(fname, Encoding.Unicode);
                try
                {
                    xw.Formatting = Formatting.Indented;
                    xw.Namespaces = true;
                    xw.WriteStartDocument();
                    // The root name and version written here are the ones Open checks, so both
                    // constants must stay in step with files that have already been written.
                    xw.WriteStartElement(RootElementName);
                    xw.WriteAttributeString("version", ConfigFileVersion);
                    foreach (ConfigSection cs in List)
                    {
                        xw.WriteStartElement("section");
                        xw.WriteAttributeString("name", cs.SectionName);
                        // The section element is written here, and ConfigSection.Save writes only
                        // the keys inside it.
                        cs.Save(xw);
                        xw.WriteEndElement();
                    }
                    xw.WriteEndElement();
                }
                finally
                {
                    // Closing in finally releases the file even when writing fails. The exception
                    // then reaches the outer catch, Save returns false, and the change flags stay
                    // set.
                    xw.Close();
                }
                // The flags are cleared after any successful write, including one made to a
                // different file.
                ConfigChanged = false;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 将修改过的内容保存到配置文件中
        /// </summary>
        internal bool Save()
        {
            return Save(null);
        }


        /// <summary>
        /// 向列表中添加一个区段；若同名区段已存在，则不添加，返回已存在的同名区段
        /// </summary>
        internal ConfigSection AddSection(string SectionName)
        {
            // The lookup ignores case, so asking for "general" returns the existing "General"
            // section and leaves the flags untouched.
            ConfigSection cs = FindSection(SectionName);
            if (cs == null)
            {
                cs = new ConfigSection(SectionName);
                List.Add(cs);
                m_ConfigChanged = true;
            }
            return cs;
        }

        /// <summary>
        /// 搜索区段
        /// </summary>
        internal ConfigSection FindSection(string sectionName)
        {
            foreach (ConfigSection cs in List)
            {
                if (cs.SectionName.ToUpper().Equals(sectionName.ToUpper()))
                {
                    return cs;
                }
            }
            return null;
        }

        /// <summary>
        /// 从列表中清除所有区段
        /// </summary>
        protected override void OnClear()
        {
            base.OnClear();
            // Raising the flag makes a cleared configuration count as changed, so the next Save
            // writes a file with no sections.
            m_ConfigChanged = true;
        }

        /// <summary>
        /// 丢弃未保存的修改
        /// </summary>
        internal void DiscardChange()
        {
            // Reloads from disk and drops the in-memory edits. If the file cannot be parsed, the
            // collection ends up empty; if the file is missing, nothing changes.
            Open();
        }

        private bool m_ConfigChanged;  //文件是否发生了改变
        /// <summary>
        /// 文件的内容是否发生了改变
        /// </summary>
        internal bool ConfigChanged
        {
            get
            {
                // The configuration counts as changed if its own flag, any section's flag or any
                // key's flag is set.
                if (m_ConfigChanged) return true;
                foreach (ConfigSection cs in List)
                {
                    if (cs.SectionChanged) return true;
                }
                return false;
            }
            set
            {
                // Pushes the value down to every section and, through them, to every key.
                m_ConfigChanged = value;
                foreach (ConfigSection cs in List)
                {
                    cs.SectionChanged = value;
                }
            }
        }

        /// <summary>
        /// Returns null when either the section or the key is missing, and the typed getters treat
        /// null like a value of the wrong type.
        /// </summary>
        private object GetKeyValue(string section, string key)
        {
            ConfigSection cs = FindSection(section);
            if (cs != null)
            {
                Key k = cs.FindKey(key);
                if (k != null)
                {
                    return k.Data;
                }
            }
            return null;
        }
        private void SetKeyValue(string section, string key, string fieldType, string v)
        {
            // AddSection creates the section when it is missing, and AddNewKey replaces any key
            // with that name, whatever type the old key had.
            ConfigSection cs = AddSection(section);
            // The value passes through its text form and is parsed back by CreateKey, so the
            // stored value is exactly what a later Open would read.
            cs.AddNewKey(Key.CreateKey(key, fieldType, v));
        }
        /// <summary>
        /// 读取字符串对象
        /// </summary>
        internal string GetString(string section, string key)
        {
            object v = GetKeyValue(section, key);
            // Returns "" when the key is missing or holds another type, for example an integer
            // key.
            if (v is string)
            {
                return (string)v;
            }
            return "";
        }
        internal void SetString(string section, string key, string v)
        {
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeString), v);
        }
        internal string GetString(string key)
        {
            return GetString(DefaultSectionName, key);
        }
        internal void SetString(string key, string v)
        {
            SetString(DefaultSectionName, key, v);
        }

        internal bool GetBool(string section, string key)
        {
            object v = GetKeyValue(section, key);
            return (v is bool) ? (bool)v : false;
        }
        internal void SetBool(string section, string key, bool v)
        {
            // bool.ToString gives "True" or "False", and CreateKey compares the upper-cased text
            // with "TRUE", so the value survives the round trip.
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeBool), v.ToString());
        }
        internal bool GetBool(string key)
        {
            return GetBool(DefaultSectionName, key);
        }
        internal void SetBool(string key, bool v)
        {
            SetBool(DefaultSectionName, key, v);
        }

        internal DateTime GetDateTime(string section, string key)
        {
            object v = GetKeyValue(section, key);
            if (v is DateTime) return (DateTime)v;
            // new DateTime(0) equals DateTime.MinValue, the same value CreateKey passes as the
            // fallback for dates.
            return new DateTime(0);
        }
        internal void SetDateTime(string section, string key, DateTime v)
        {
            // This format drops fractional seconds, so a value read back can differ from the value
            // that was set by less than one second.
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeDateTime), v.ToString("yyyy-MM-dd HH:mm:ss"));
        }
        internal DateTime GetDateTime(string key)
        {
            return GetDateTime(DefaultSectionName, key);
        }
        internal void SetDateTime(string key, DateTime v)
        {
            SetDateTime(DefaultSectionName, key, v);
        }

        internal int GetInt(string section, string key)
        {
            // The stored long is narrowed to int with a cast; integer keys exist only as Int64, so
            // GetLong is the only read path.
            return (int)GetLong(section, key);
        }
        internal void SetInt(string section, string key, int v)
        {
            SetLong(section, key, v);
        }
        internal int GetInt(string key)
        {
            return GetInt(DefaultSectionName, key);
        }
        internal void SetInt(string key, int v)
        {
            SetInt(DefaultSectionName, key, v);
        }

        internal long GetLong(string section, string key)
        {
            object v = GetKeyValue(section, key);
            // Integer keys always hold Int64 because Key widens Int32, so this type test matches
            // every integer key.
            if (v is Int64) return (long)v;
            return 0;
        }
        internal void SetLong(string section, string key, long v)
        {
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeInteger), v.ToString());
        }
        internal long GetLong(string key)
        {
            return GetLong(DefaultSectionName, key);
        }
        internal void SetLong(string key, long v)
        {
            SetLong(DefaultSectionName, key, v);
        }

        internal float GetFloat(string section, string key)
        {
            // The result comes from narrowing the stored double to float, so precision beyond
            // float is lost.
            return (float)GetDouble(section, key);
        }
        internal void SetFloat(string section, string key, float v)
        {
            SetDouble(section, key, v);
        }
        internal float GetFloat(string key)
        {
            return GetFloat(DefaultSectionName, key);
        }
        internal void SetFloat(string key, float v)
        {
            SetFloat(DefaultSectionName, key, v);
        }

        internal double GetDouble(string section, string key)
        {
            object v = GetKeyValue(section, key);
            if (v is double)
            {
                return (double)v;
            }
            return 0.0;
        }
        internal void SetDouble(string section, string key, double d)
        {
            // The text from d.ToString is parsed back by Key.CreateKey before the value is stored.
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeFloat), d.ToString());
        }
        internal double GetDouble(string key)
        {
            return GetDouble(DefaultSectionName, key);
        }
        internal void SetDouble(string key, double d)
        {
            SetDouble(DefaultSectionName, key, d);
        }

        internal byte[] GetBytes(string section, string key)
        {
            object v = GetKeyValue(section, key);
            if (v is byte[])
            {
                return (byte[])v;
            }
            // A missing or non-binary key gives an empty array, never null.
            return new byte[0];
        }
        internal void SetBytes(string section, string key, byte[] v)
        {
            SetKeyValue(section, key, Key.FieldTypeToString(KeyFieldType.typeBinary), GT.BytesToHex(v));
        }
        internal byte[] GetBytes(string key)
        {
            return GetBytes(DefaultSectionName, key);
        }
        internal void SetBytes(string key, byte[] v)
        {
            SetBytes(DefaultSectionName, key, v);
        }
        #region IDisposable 成员

        public void Dispose()
        {
            // Writes back to the file given at construction, and only if something changed; a
            // failed save is not reported to the caller.
            Save();
        }

        #endregion
        /// <summary>
        /// Open matches both the root element name and the version exactly.
        /// </summary>
        private const string RootElementName = "CalnovioConfigFormat";//根元素节点的名称
        private const string ConfigFileVersion = "1.0"; //配置文件版本
        /// <summary>
        /// 默认区段名，当调用没有指定区段的方法时，将在这个区段查找或设置；
        /// 当调用的方法不需要指定区段时，可以从默认区段中获得想要的内容，并简化书写
        /// </summary>
        private const string DefaultSectionName = "General";
        private string FXmlFilename; //配置文件名
             
        
    }

}
