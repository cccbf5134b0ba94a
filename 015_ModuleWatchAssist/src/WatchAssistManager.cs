/*
 * Keeps the signed-in account's watch settings in an XML file, through one lazily created instance
 * and a static in-memory XmlDocument that all reads and writes share. A setting is addressed as
 * "section/name" and stored as an item element with name and value attributes under a section
 * element of the watch_assist root. Each public call first runs create_xml, which rebuilds the
 * file with defaults if it has gone. A lookup that misses appends the WatchKeys default and saves,
 * and an exception clears the document and regenerates the default file. After each save, the
 * file's relative path is appended to UsersDirectoryManager's uploadfiles.
 */
using System;
using Weldalio.Sdk;
using System.IO;
using System.Xml;
using Weldalio.Sdk.Internals;
using System.Collections.Generic;

namespace Module.WatchAssist
{
    public class WatchAssistManager
    {
        #region 判断打勾、解析txt时用到
        public const string FALSE = "false";
        public const string TRUE = "true";
        public const string BAD_VALUE = "bad_value";

        #endregion

        /// <summary>
        /// Raised only through ChangeDicCheckEvent; nothing else in the manager fires it.
        /// </summary>
        public event change_dic_check_delegate change_dic_check_event;

        public delegate void change_dic_check_delegate();

        private static WatchAssistManager _instance = null;
        private static readonly object lockhelper = new object();
        private static XmlDocument xml_doc = null;
        private static string file_path = string.Empty;
        private static string directory = string.Empty;

        public static WatchAssistManager instance
        {
            get
            {
                // On first access it builds the account's paths, makes sure the file exists, then
                // loads it. If loading fails, the file is deleted and rewritten with defaults, and
                // those defaults are left in xml_doc.
                if (_instance == null)
                {
                    lock (lockhelper)
                    {
                        _instance = new WatchAssistManager();
                        xml_doc = new XmlDocument();
                        // A null resolver means the loaded file's external references, such as a
                        // DTD, are not fetched.
                        xml_doc.XmlResolver = null;
                        string account = DataService.Current.auth_info.UserAccount;
                        file_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\watch_assist\watch_setting.xml";
                        directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\watch_assist");
                        _instance.create_xml();
                        try
                        {
                            // Load replaces whatever create_xml just built in memory with the
                            // file's content, whether the file was new or already there.
                            xml_doc.Load(file_path);
                        }
                        catch (Exception)
                        {
                            _instance.new_configuration_file();
                        }

                    }
                }
                return _instance;
            }
        }
        public void ChangeDicCheckEvent()
        {
            if (change_dic_check_event != null)
                change_dic_check_event();
        }
        /// <summary>
        /// Only acts when the file is missing; an existing file, even an empty or broken one, is
        /// left alone. Errors while creating the folder or saving are swallowed, so xml_doc may
        /// hold defaults that never reached disk.
        /// </summary>
        private void create_xml()
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                if (!File.Exists(file_path))
                {
                    // The document is emptied first, so a file removed while the program runs is
                    // written again with defaults and xml_doc holds those defaults.
                    xml_doc.RemoveAll();
                    XmlElement xml_root = xml_doc.CreateElement("watch_assist");
                    xml_doc.AppendChild(xml_root);
                    XmlElement xml_check_node = xml_doc.CreateElement("check_node");
                    xml_root.AppendChild(xml_check_node);
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.CJYD, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.DBMR, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.DBMC, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TDZDBUY, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TDBDBUY, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TDZDMSell, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TDBDMSell, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.ZSYD, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.FZTB, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.DKZTB, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.FDTB, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.DKDTB, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.JSLS, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.MLDY, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.GDYD, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.BigBuy, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.BigSell, TRUE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TractorBuy, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.TractorSell, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.YJWDD, FALSE));
                    xml_check_node.AppendChild(get_XmlElement(WatchKeys.YJWYD, FALSE));

                    XmlElement xml_text_node = xml_doc.CreateElement("text_node");
                    xml_root.AppendChild(xml_text_node);
                    xml_text_node.AppendChild(get_XmlElement(WatchKeys.SelVolume, "400"));
                    xml_text_node.AppendChild(get_XmlElement(WatchKeys.SeLPercent, "1.8"));

                    xml_doc.Save(file_path);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 为watch_assist初始化生成配置文件
        /// </summary>
        private void new_configuration_file()
        {
            // Deleting first makes create_xml see a missing file and write the full default set;
            // if the delete fails, that failure is ignored and create_xml then leaves the file as
            // it is.
            try
            {
                if (File.Exists(file_path))
                {
                    File.Delete(file_path);
                }
            }
            catch (Exception)
            {

            }
            create_xml();
        }

        /// <summary>
        /// 根据传入的key在文件中进行查找配置文件中的设置项 
        /// </summary>
        /// <param name="configuration">配置文件中的每一个key</param>
        public string GetValue(string configuration)
        {
            // Example: "check_node/bigbuy" splits into section check_node and name bigbuy, and the
            // first item in that section named bigbuy supplies the value. Parts after the second
            // are ignored, and a key with no slash returns BAD_VALUE.
            string value = BAD_VALUE;
            try
            {
                create_xml();
                string[] configuration_key = configuration.Split('/');
                if (configuration_key.Length < 2)
                {
                    return value;
                }
                string section = configuration_key[0];
                string name = configuration_key[1];
                // A missing section is left to AddOneConfiguration below, which creates it.
                XmlNode section_node = xml_doc.SelectSingleNode("watch_assist").SelectSingleNode(section);
                // Each child is cast to XmlElement; a non-element child, such as an XML comment,
                // throws and lands in the reset handler.
                if (section_node != null)
                foreach (XmlElement node in section_node.ChildNodes)
                {

                    string tt = node.GetAttribute("name");
                    if (node.GetAttribute("name") == name)
                    {
                        value = node.GetAttribute("value");
                        break;
                    }
                }
                if (value == BAD_VALUE)
                {
                    // On a miss, the default comes from WatchKeys.GetDefaultValue, is appended to
                    // the file and saved, and is returned instead of BAD_VALUE.
                    string v = WatchKeys.GetDefaultValue(configuration);
                    AddOneConfiguration(configuration, v);
                    return v;
                }
            }
            catch (Exception)
            {
                // Any failure wipes the in-memory document and rebuilds the file, which resets
                // every user choice; the caller then gets BAD_VALUE.
                xml_doc.RemoveAll();
                new_configuration_file();
                return value;
            }
            return value;
        }
        /// <summary>
        /// 根据传入的key在文件中进行查找配置文件中的设置项 
        /// </summary>
        /// <param name="configuration">配置文件中的每一个key</param>
        /// <param name="value">配置中的项即value</param>
        public bool SetValue(string configuration, string value)
        {
            // Unlike GetValue, the section must already exist: an unknown section makes
            // SelectSingleNode return null and the loop throw, so the file is reset to defaults
            // and false is returned. A key with no slash returns false without touching the file.
            // A null key throws to the caller, since Split runs outside the try.
            create_xml();
            string[] configuration_key = configuration.Split('/');
            if (configuration_key.Length < 2)
            {
                return false;
            }
            string section = configuration_key[0];
            string name = configuration_key[1];
            try
            {
                bool found = false;
                foreach (XmlElement node in xml_doc.SelectSingleNode("watch_assist").SelectSingleNode(section).ChildNodes)
                {
                    // Existing items are updated; an unknown name is added as a new item below.
                    if (node.GetAttribute("name") == name)
                    {
                        node.SetAttribute("value", value);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AddOneConfiguration(configuration, value);
                    return true;
                }
                xml_doc.Save(file_path);
                // The relative path is appended to uploadfiles on each successful save, with no
                // separator added here.
                UsersDirectoryManager.instance.uploadfiles += "watch_assist\\watch_setting.xml";
            }
            catch (Exception)
            {
                xml_doc.RemoveAll();
                new_configuration_file();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The element belongs to xml_doc but is not attached anywhere until a caller appends it.
        /// </summary>
        private XmlElement get_XmlElement(string name, string value)
        {
            XmlElement xe1 = xml_doc.CreateElement("item");
            xe1.SetAttribute("name", name);
            xe1.SetAttribute("value", value);
            return xe1;
        }


        /// <summary>
        /// Reads only check_node, mapping each item name to its value; a repeated name keeps its
        /// last value. On an error the file is reset and the entries read so far are returned,
        /// possibly none.
        /// </summary>
        public Dictionary<string, string> GetAllCheckValue()
        {
            create_xml();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                foreach (XmlElement node in xml_doc.SelectSingleNode("watch_assist").SelectSingleNode("check_node").ChildNodes)
                {
                    dic[node.GetAttribute("name")] = node.GetAttribute("value");
                }
                return dic;
            }
            catch (Exception)
            {
                xml_doc.RemoveAll();
                new_configuration_file();
                return dic;
            }
        }

        /// <summary>
        /// 向配置文件中添加一个配置项
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="value"></param>
        private void AddOneConfiguration(string configuration, string value)
        {
            // Always appends, even if the name already exists; both callers here reach it only
            // after their lookup misses. A missing section element is created under the root
            // first.
            string[] configuration_key = configuration.Split('/');
            if (configuration_key.Length < 2)
            {
                return;
            }
            string section = configuration_key[0];
            string name = configuration_key[1];

            XmlNode rootNode = xml_doc.SelectSingleNode("watch_assist");
            XmlNode xml_node = rootNode.SelectSingleNode(section);
            if (xml_node == null)
            {
                xml_node = xml_doc.CreateElement(section);
                rootNode.AppendChild(xml_node);
            }


            xml_node.AppendChild(get_XmlElement(name, value));


            xml_doc.Save(file_path);
            UsersDirectoryManager.instance.uploadfiles += "watch_assist\\watch_setting.xml";
        }
    }
}
