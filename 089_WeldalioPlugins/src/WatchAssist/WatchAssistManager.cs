/*
 * Keeps the per-account watch-assistant settings in one XML file, mirrored in memory by a shared
 * static XmlDocument. The first read of Instance fixes the file path from the current account,
 * writes a default file if none exists and loads it, rebuilding the defaults if loading fails.
 * GetValue, SetValue and GetAllCheckValue each call create_xml first so a deleted file is
 * restored, then work on xml_doc and save after changes. Keys are "section/name" paths as built in
 * WatchKeys, and values are stored as item elements with name and value attributes. Errors caught
 * in those methods rewrite the file with defaults and are reported to StatisticApmCenter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Internals;
using Weldalio.Util;

namespace Weldalio.Plugins.WatchAssist
{


    /// <summary>
    /// 盯盘助手的配置管理类
    /// 单例类
    /// </summary>
    public class WatchAssistManager
    {
        public const string FALSE = "false";
        public const string TRUE = "true";
        /// <summary>
        /// Returned by GetValue for a key without '/' or after an error, and used inside GetValue
        /// to tell that no item matched.
        /// </summary>
        public const string BAD_VALUE = "bad_value";

        #region 单例模式
        /// <summary>
        /// Set once in Instance under lockhelper; the static fields below are its shared state.
        /// </summary>
        private static WatchAssistManager _instance;
        private static readonly object lockhelper = new object();        //线程锁对象
        private static string file_path = String.Empty;                  //保存配置文件路径
        private static string directory = String.Empty;
        /// <summary>
        /// In-memory copy of the settings file. The static helpers get_XmlElement and
        /// AddOneConfiguration use it directly, so Instance must have run first.
        /// </summary>
        private static XmlDocument xml_doc;

        /// <summary>
        /// 配置类唯一实例
        /// </summary>
        public static WatchAssistManager Instance
        {
            get
            {
                // Setup happens only on the first access, inside lockhelper.
                if (_instance is null)
                {
                    lock (lockhelper)
                    {
                        _instance = new WatchAssistManager();


                        xml_doc = new XmlDocument();
                        // The account is read only once, so the path stays tied to the account
                        // that was current at first access.
                        string accountName = NewProtocol.CurrentToken.Info.Account;
                        // Example: for account a1 the file is the base directory followed by
                        // users\a1\watch_assist\watch_setting.xml, and directory is that same path
                        // without the file name.
                        file_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + accountName + "\\watch_assist\\watch_setting.xml";
                        directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "users\\" + accountName + "\\watch_assist"); // 文档目录
                        // create_xml runs before Load, so a missing file is first written with
                        // defaults, which Load then reads back.
                        _instance.create_xml();
                        try
                        {
                            xml_doc.Load(file_path);
                        }
                        catch (Exception ex)
                        {
                            // A file that exists but will not load is deleted and rewritten.
                            // create_xml fills xml_doc with the defaults while doing so, so
                            // xml_doc holds the defaults afterwards.
                            _instance.new_configuration_file();
                            var info = new WidgetStatisticInfo
                            {
                                WidgetName = nameof(WatchAssistManager),
                                Business = nameof(Instance)
                            };
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region IF状态确认、当新设定加载后需要重新置IF为false
        public delegate void IsPlay();
        public event IsPlay IsPlayEvent;
        /// <summary>
        /// Invokes IsPlayEvent; with no subscribers it does nothing.
        /// </summary>
        public void RaiseIsPlayEvent()
        {
            IsPlayEvent?.Invoke();
        }
        #endregion

        public delegate void change_dic_check_delegate();
        public event change_dic_check_delegate change_dic_check_event;
        /// <summary>
        /// Invokes change_dic_check_event; with no subscribers it does nothing.
        /// </summary>
        public void ChangeDicCheckEvent()
        {
            change_dic_check_event?.Invoke();
        }

        /// <summary>
        /// 创建配置文件
        /// </summary>
        private void create_xml()
        {
            // Acts only when the folder or the file is missing. An existing file is never read
            // here, so xml_doc keeps its current content. A missing file causes xml_doc to be
            // cleared and rebuilt with the default tree, which replaces any unsaved changes in
            // memory, and the tree is then saved.
            try
            {
                //若配置目录不存在，创建配置目录
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                //若配置文件不存在，创建配置文件并写入初始化数据
                if (!File.Exists(file_path))
                {
                    // An XmlDocument allows only one root element, so the old tree must be removed
                    // before watch_assist is appended.
                    xml_doc.RemoveAll();
                    //主节点
                    XmlElement watch_assist = xml_doc.CreateElement("watch_assist");
                    xml_doc.AppendChild(watch_assist);

                    //复选框节点及子节点
                    XmlElement check = xml_doc.CreateElement("check_node");
                    watch_assist.AppendChild(check);
                    // These defaults cover every check key in WatchKeys. A key absent from an
                    // existing file gets its WatchKeys default when GetValue first reads it.
                    check.AppendChild(get_XmlElement("cjyd", "false"));
                    check.AppendChild(get_XmlElement("dbmr", "false"));
                    check.AppendChild(get_XmlElement("dbmc", "false"));
                    check.AppendChild(get_XmlElement("tdzdbuy", "true"));
                    check.AppendChild(get_XmlElement("tdbdbuy", "true"));
                    check.AppendChild(get_XmlElement("tdzdsell", "true"));
                    check.AppendChild(get_XmlElement("tdbdsell", "true"));
                    check.AppendChild(get_XmlElement("zsyd", "true"));
                    check.AppendChild(get_XmlElement("fztb", "true"));
                    check.AppendChild(get_XmlElement("dkztb", "true"));
                    check.AppendChild(get_XmlElement("fdtb", "true"));
                    check.AppendChild(get_XmlElement("dkdtb", "true"));
                    check.AppendChild(get_XmlElement("jsls", "true"));
                    check.AppendChild(get_XmlElement("mldy", "true"));
                    check.AppendChild(get_XmlElement("gdyd", "false"));
                    check.AppendChild(get_XmlElement("bigbuy", "true"));
                    check.AppendChild(get_XmlElement("bigsell", "true"));
                    check.AppendChild(get_XmlElement("tractorbuy", "false")); // 拖拉机买入
                    check.AppendChild(get_XmlElement("tractorsell", "false")); // 拖拉机卖出
                    check.AppendChild(get_XmlElement("yjwdd", "false"));
                    check.AppendChild(get_XmlElement("yjwyd", "false"));

                    //文本框节点及子节点
                    XmlElement text = xml_doc.CreateElement("text_node");
                    watch_assist.AppendChild(text);
                    text.AppendChild(get_XmlElement("sel_volume", "400"));
                    text.AppendChild(get_XmlElement("sel_percent", "1.8"));

                    //保存
                    xml_doc.Save(file_path);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported and not rethrown, so callers carry on with xml_doc as it
                // stands.
                var info = new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistManager),
                    Business = nameof(create_xml),
                    Message = "创建xml文件失败"
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
            }
        }

        /// <summary>
        /// 重新生成配置文件
        /// </summary>
        private void new_configuration_file()
        {
            //清空原文件
            try
            {
                // Deleting the file makes the create_xml call below see it as missing, so xml_doc
                // is rebuilt and the defaults are written. If the delete fails, the file stays and
                // create_xml changes neither the file nor xml_doc.
                if (File.Exists(file_path))
                {
                    File.Delete(file_path);
                }
            }
            catch (Exception ex)
            {
                var info = new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistManager),
                    Business = nameof(new_configuration_file),
                    Message = "删除文件失败"
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
            }

            create_xml();
        }

        /// <summary>
        /// 获取配置项的值
        /// </summary>
        /// <param name="configuration">要获取的配置项，格式：“节点/name属性值”</param>
        /// <returns></returns>
        public string GetValue(string configuration)
        {
            // Example: "check_node/cjyd" gives section check_node and name cjyd, and the value
            // attribute of the first item named cjyd is returned. Only the first two parts are
            // used, so "a/b/c" reads a/b. When no item matches, the WatchKeys default is stored
            // and returned.
            string result = BAD_VALUE;
            try
            {
                // Recreates the file with defaults if it was removed while the program was running,
                // and xml_doc then holds those defaults.
                create_xml();
                string[] configs = configuration.Split('/');
                if (configs.Length < 2)
                {
                    return result;
                }

                string node = configs[0];
                string name = configs[1];
                XmlNode watch_assist = xml_doc.SelectSingleNode("watch_assist");
                XmlNode XN_node = watch_assist.SelectSingleNode(node);
                // A missing section is left to AddOneConfiguration below, which creates it.
                if (XN_node != null)
                foreach (XmlElement item in XN_node.ChildNodes)
                {
                    if (item.GetAttribute("name") == name)
                    {
                        result = item.GetAttribute("value");
                        break;
                    }
                }

                // A result that is still BAD_VALUE means no item matched. The default is then
                // saved into the file as a new item and returned in its place.
                if (result == BAD_VALUE)
                {
                    string value = WatchKeys.GetDefaultValue(configuration);
                    AddOneConfiguration(configuration, value);
                    return value;
                }
            }
            catch (Exception ex)
            {
                // Any error rewrites the file with defaults. result is still BAD_VALUE at every
                // point that can throw, so BAD_VALUE is what the caller gets.
                xml_doc.RemoveAll();
                new_configuration_file();
                var info = new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistManager),
                    Business = nameof(GetValue)
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
                return result;
            }

            return result;

        }

        /// <summary>
        /// 设置一项配置值
        /// </summary>
        /// <param name="configuration">,格式：“节点/name属性值”</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetValue(string configuration, string value)
        {
            // Returns false for a key without '/' or after an error. True means the item was
            // updated or added and the file was saved. Only the first two parts of the key are
            // used.
            create_xml();
            string[] configs = configuration.Split('/');
            if (configs.Length < 2)
            {
                return false;
            }

            string node = configs[0];
            string name = configs[1];
            try
            {
                XmlNode watch_assist = xml_doc.SelectSingleNode("watch_assist");
                XmlNode XN_node = watch_assist.SelectSingleNode(node);
                // An unknown name is added as a new item.
                bool found = false;
                // The section must already exist. A missing one leaves XN_node null, the loop
                // throws, and the catch below resets the file and returns false.
                foreach (XmlElement item in XN_node.ChildNodes)
                {
                    if (item.GetAttribute("name") == name)
                    {
                        item.SetAttribute("value", value);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    XN_node.AppendChild(get_XmlElement(name, value));
                }

                xml_doc.Save(file_path);
                // After each successful save, adds the file's path, relative to the account folder
                // built in Instance, to UsersDirectoryManager.instance.uploadfiles.
                UsersDirectoryManager.instance.uploadfiles += "watch_assist\\watch_setting.xml";
            }
            catch (Exception ex)
            {
                // The reset replaces every setting with its default, not just the one being set.
                xml_doc.RemoveAll();
                new_configuration_file();
                var info = new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistManager),
                    Business = nameof(SetValue)
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取单个Xml节点
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">子节点值</param>
        /// <returns></returns>
        static XmlElement get_XmlElement(string name, string value)
        {
            // Builds an item element owned by xml_doc, so it can only be appended within that
            // document, and xml_doc must already exist.
            XmlElement item = xml_doc.CreateElement("item");
            item.SetAttribute("name", name);
            item.SetAttribute("value", value);
            return item;
        }

        /// <summary>
        /// 获取所有复选项的值
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAllCheckValue()
        {
            // Returns the check_node items as a map from name to value. A repeated name keeps its
            // last value, and an empty section gives an empty dictionary. After an error the file
            // is reset and the entries gathered so far are returned.
            create_xml();
            Dictionary<string, string> dic_result = new Dictionary<string, string>();
            try
            {
                XmlNode watch_assist = xml_doc.SelectSingleNode("watch_assist");
                XmlNode check_node = watch_assist.SelectSingleNode("check_node");
                foreach (XmlElement item in check_node.ChildNodes)
                {
                    dic_result[item.GetAttribute("name")] = item.GetAttribute("value");
                }

                return dic_result;
            }
            catch (Exception ex)
            {
                xml_doc.RemoveAll();
                new_configuration_file();
                var info = new WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchAssistManager),
                    Business = nameof(GetAllCheckValue)
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, ex);
                return dic_result;
            }
        }

        /// <summary>
        /// 写入一条新的配置项记录
        /// </summary>
        /// <param name="configuration">,格式：“节点/name属性值”</param>
        /// <param name="value">子节点value值</param>
        private static void AddOneConfiguration(string configuration, string value)
        {
            // Appends a new item without checking for one of the same name, creates the section
            // under the root if it is missing, then saves. It has no handler of its own, so its
            // errors reach the catch in GetValue, its only caller.
            string[] configs = configuration.Split('/');
            if (configs.Length < 2)
            {
                return;
            }

            string node = configs[0];
            string name = configs[1];
            XmlNode watch_assist = xml_doc.SelectSingleNode("watch_assist");
            XmlNode XN_node = watch_assist.SelectSingleNode(node);
            if (XN_node == null)
            {
                XN_node = xml_doc.CreateElement(node);
                watch_assist.AppendChild(XN_node);
            }

            XN_node.AppendChild(get_XmlElement(name, value));
            WeldalioFileHelper.XmlSave(xml_doc, file_path);
            UsersDirectoryManager.instance.uploadfiles += "watch_assist\\watch_setting.xml";
        }


    }

}
