/*
 * Reads and writes string settings stored as item elements, with name and value attributes, in
 * ExtraWarnSetting.xml under the current account's users folder. The path, its directory and the
 * loaded XmlDocument live in static fields, so every instance shares one cached document that is
 * loaded or created on first access and reused afterwards. Reads return an empty string when
 * anything is missing. Writes change only items that already exist and save the whole document
 * each time.
 */
using System;
using System.Linq;
using System.IO;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI;
using System.Xml;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    public class ExtreWarnManger
    {
        /// <summary>
        /// Static caches shared by all instances; once set, they are not recomputed.
        /// </summary>
        private static string file_path = null;                                  //用户配置文件的的路径
        private static string dic = null;                                        //用户配置文件的的目录
        private static XmlDocument notes_xml = null;

        public static ExtreWarnManger instance = new ExtreWarnManger();
        public ExtreWarnManger() { }
        /// <summary>
        /// 获取当前用户预警设置文件ExtraWarnSetting.xml的绝对路径
        /// </summary>
        private string get_user_config_path()
        {
            // After the first call the cached path is returned without reading the account again.
            if (file_path != null)
                return file_path;

            string user_name = get_current_user_name();
            dic = System.IO.Path.Combine(
                                               System.IO.Path.Combine(
                                               System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"),
                                               user_name),
                                               "StockWarn");                                                           //用户配置文件的的目录

            file_path = System.IO.Path.Combine(dic, "ExtraWarnSetting.xml");                                       //用户配置文件的的路径

            return file_path;
        }
        /// <summary>
        /// 获取当前用户名
        /// </summary>
        private string get_current_user_name()
        {
            return Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
        }
        /// <summary>
        /// 获取当前用户预警设置文件对象
        /// </summary>
        private XmlDocument get_user_config_doc()
        {
            try
            {
                if (notes_xml == null)
                {
                    if (File.Exists(get_user_config_path()))
                    {
                        notes_xml = new XmlDocument();
                        // A null resolver stops Load from fetching any external DTD or entity the
                        // file refers to.
                        notes_xml.XmlResolver = null;
                        notes_xml.Load(get_user_config_path());
                    }
                    else
                    {
                        // A missing file is replaced by a new default document, which is also
                        // written to disk.
                        return create_config_doc();
                    }
                }
            }
            catch
            {
                // Any failure yields null, which both callers treat as having no document.
                return null;
            }

            return notes_xml;

        }
        /// <summary>
        /// 创建初始化的预警设置文件
        /// </summary>
        XmlDocument create_config_doc()
        {

            // Builds a document only when none is cached; otherwise the cached one is returned and
            // nothing is written.
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                XmlElement element_notesRoot = notes_xml.CreateElement("ExtraWarnSetting");
                notes_xml.AppendChild(element_notesRoot);
                XmlElement element_lock = notes_xml.CreateElement("item");
                element_notesRoot.AppendChild(element_lock);
                XmlAttribute attr_lock_warn_name = notes_xml.CreateAttribute("name");
                // The default file holds a single item, is_jihejingjia_warn, with value "false".
                attr_lock_warn_name.Value = "is_jihejingjia_warn";
                element_lock.Attributes.Append(attr_lock_warn_name);
                XmlAttribute attr_lock_warn_value = notes_xml.CreateAttribute("value");
                attr_lock_warn_value.Value = "false";
                element_lock.Attributes.Append(attr_lock_warn_value);

                // get_dic depends on get_user_config_path having already run, which
                // get_user_config_doc ensures before calling here.
                Directory.CreateDirectory(get_dic());
                File.Create(get_user_config_path()).Close();
                notes_xml.Save(get_user_config_path());
                return notes_xml;
            }
            else
                return notes_xml;
        }
        /// <summary>
        /// 获取预警设置文件目录
        /// </summary>
        string get_dic()
        {
            return dic;
        }
        /// <summary>
        /// 从预警设置文件中获取key值
        /// </summary>
        public string get_key_value(string key)
        {
            string result_value = string.Empty;

            XmlDocument doc_config = get_user_config_doc();
            if (doc_config != null)
            {
                // Matches the item by its name attribute; on a freshly created file, key
                // "is_jihejingjia_warn" returns "false".
                string xpath_stockWarn = string.Format("/ExtraWarnSetting/item[@name='{0}']", key);
                XmlNode node_stockWarn = doc_config.SelectSingleNode(xpath_stockWarn);
                if (node_stockWarn != null)
                {
                    XmlAttribute attr_stockWarn = node_stockWarn.Attributes["value"];
                    if (attr_stockWarn != null)
                    {
                        result_value = attr_stockWarn.Value;
                    }
                }
            }

            return result_value;
        }
        /// <summary>
        /// 写入预警设置文件
        /// </summary>
        public bool write_key_value(string key, string vlue)
        {
            try
            {
                XmlDocument doc_config = get_user_config_doc();
                if (doc_config != null)
                {
                    // An unknown key finds no node, so nothing is added and nothing is saved.
                    string xpath_stockWarn = string.Format("/ExtraWarnSetting/item[@name='{0}']", key);
                    XmlNode node_stockWarn = doc_config.SelectSingleNode(xpath_stockWarn);
                    if (node_stockWarn != null)
                    {
                        XmlAttribute attr_stockWarn = node_stockWarn.Attributes["value"];
                        if (attr_stockWarn != null)
                        {
                            attr_stockWarn.Value = vlue;
                            doc_config.Save(get_user_config_path());
                        }
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }

            return true;
        }
    }
}
