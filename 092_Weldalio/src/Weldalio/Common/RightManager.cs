/*
 * Keeps per-user settings in an XML file under the application's base directory, at
 * users/<account>/config/config.xml, with each setting an item element under /weldalio/config_flag
 * carrying name and value attributes. The path, its directory and the loaded document are cached
 * in static fields. So the first call fixes them for the whole process, whichever instance makes
 * it. Reads and writes go through get_user_config_doc, which loads the file or builds and saves a
 * default one. GetRight and SetRight convert between RightArgs and the "status,volume" text stored
 * in a value.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using Weldalio.UI;
using System.Windows.Controls;
using System.Windows;
using GalvoLin.Interface;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
namespace Weldalio.Common
{
    public class RightManager
    {
        /// <summary>
        /// Static, so shared by all instances. file_path and dic are set together on the first path
        /// lookup and are never cleared, so a later change of account keeps using the first
        /// account's path.
        /// </summary>
        static string file_path = null;
        static string dic = null;
        static XmlDocument notes_xml = null;

        private string get_user_config_path()
        {
            if (file_path != null) return file_path;

            string current_user = get_current_user_name();
            // Builds BaseDirectory/users/<account>/config, and dic is stored so create_config_doc
            // can create that directory.
            dic = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"), current_user), "config");
            file_path = System.IO.Path.Combine(dic, "config.xml");
            return file_path;
        }         

        private string get_current_user_name()
        {
            return Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
        }

        /// <summary>
        /// Loads the file once and caches it. A missing file, or one that fails to parse, leads to
        /// create_config_doc, which writes a default document over that path.
        /// </summary>
        private XmlDocument get_user_config_doc()
        {
            if (notes_xml == null)
            {
                if (File.Exists(get_user_config_path()))
                {
                    notes_xml = new XmlDocument();
                    try
                    {
                        notes_xml.Load(get_user_config_path());
                    }
                    catch (Exception)
                    {
                        notes_xml = null;
                        return create_config_doc();
                    }
                    return notes_xml;
                }
                return create_config_doc(); 
            }
            return notes_xml;
        }

        /// <summary>
        /// Builds the default tree with a weldalio root, a config_flag element and two item
        /// elements. Only the first item gets attributes, so the second is never found by a name
        /// lookup.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                //创建根节点
                XmlElement root = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(root);
                // 分组信息
                XmlElement config_flag = notes_xml.CreateElement("config_flag");
                root.AppendChild(config_flag);
                // 复权分组
                XmlElement fuquan_element = notes_xml.CreateElement("item");
                config_flag.AppendChild(fuquan_element);
                // 今日竞价
                XmlElement today_jj_element = notes_xml.CreateElement("item");
                config_flag.AppendChild(today_jj_element);
                // 复权分组属性
                XmlAttribute fuquan_name = notes_xml.CreateAttribute("name");
                fuquan_name.Value = "fuquan_state";
                fuquan_element.Attributes.Append(fuquan_name);
                XmlAttribute fuquan_value = notes_xml.CreateAttribute("value");
                // GetRight reads "1,0" as FuQuan with IsVolumeExclude false.
                fuquan_value.Value = "1,0";
                fuquan_element.Attributes.Append(fuquan_value);

                // get_dic returns dic, which is only set by get_user_config_path. The File.Exists
                // check in get_user_config_doc runs that first, so dic is not null here.
                Directory.CreateDirectory(get_dic());
                // An empty file is created first. A failed Save is ignored, and the default
                // document is still cached and returned from memory.
                File.Create(get_user_config_path()).Close();
                try
                {
                    notes_xml.Save(get_user_config_path());
                }
                catch (Exception)
                {
                }
                return notes_xml;
            }
            
            return notes_xml;
        }

        private string get_dic()
        {
            return dic;
        }
        /// <summary>
        /// 取任一值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string get_key_value(string key)
        {
            // Stays empty when there is no document, no item with that name, or no value
            // attribute.
            string ret = string.Empty;
            
            XmlDocument file = get_user_config_doc();
            if (file != null)
            {
                string _xpath = string.Format("/weldalio/config_flag/item[@name='{0}']", key);
                XmlNode node = file.SelectSingleNode(_xpath); 

                if (node != null)
                {
                    XmlAttribute value = node.Attributes["value"];
                    if (value != null)
                    {
                        ret = value.Value;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Text with a comma is read as "status,volume", e.g. "2,1" gives BuFuQuan with
        /// IsVolumeExclude true. Plain "1" gives FuQuan and leaves IsVolumeExclude at its RightArgs
        /// default. Any unknown status gives NO_FuQuan. value must not be null.
        /// </summary>
        public RightArgs GetRight(string value)
        {
            RightArgs ret = new RightArgs();
            if (value.Contains(","))
            {
                ret.Status = RightStatus.NO_FuQuan;
                string[] values = value.Split(',');
                if (values[0] == "1")
                    ret.Status = RightStatus.FuQuan;
                if (values[0] == "2")
                    ret.Status = RightStatus.BuFuQuan;
                // A volume part other than "0" or "1" leaves IsVolumeExclude at its default.
                if (!string.IsNullOrEmpty(values[1]))
                {
                    if (values[1] == "0")
                        ret.IsVolumeExclude = false;
                    if (values[1] == "1")
                        ret.IsVolumeExclude = true;
                }
                return ret;
            }
            ret.Status = RightStatus.NO_FuQuan;
            if (value == "1")
                ret.Status = RightStatus.FuQuan;
            if (value == "2")
                ret.Status = RightStatus.BuFuQuan;
            return ret;
        }
        /// <summary>
        /// Produces the text that GetRight parses, e.g. FuQuan with IsVolumeExclude true gives
        /// "1,1". A Status outside the three cases leaves the status part empty, giving ",0" or
        /// ",1".
        /// </summary>
        public String SetRight(RightArgs opt)
        {

            string tpl = "{0},{1}";
            string status = string.Empty;
            switch (opt.Status)
            {
                case RightStatus.NO_FuQuan:
                    status = "0";
                    break;
                case RightStatus.FuQuan :
                    status = "1";
                    break;
                case RightStatus.BuFuQuan :
                    status = "2";
                    break;

            }

            return string.Format(tpl, status, opt.IsVolumeExclude ? "1" : "0");
            
        }

        /// <summary>
        /// 写任一值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="vlue"></param>
        /// <returns></returns>
        public bool write_key_value(string key, string vlue)
        {
            XmlDocument file = get_user_config_doc();
            if (file != null)
            {
                string strExp = string.Format("/weldalio/config_flag/item[@name='{0}']", key);
                XmlNode node = file.SelectSingleNode(strExp);

                if (node != null)
                {
                    XmlAttribute value = node.Attributes["value"];
                    if (value != null)
                    {
                        value.Value = vlue;
                        try
                        {
                            file.Save(get_user_config_path());
                        }
                        catch (Exception)
                        {
                            return false;
                        }

                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Shared instance. Other instances can still be made through the public constructor, but
        /// they share the same static cache.
        /// </summary>
        public static RightManager instance = new RightManager();

        public delegate void RightHandler(object o, RightArgs right);


        
        public RightManager()
        { }
    }
}
