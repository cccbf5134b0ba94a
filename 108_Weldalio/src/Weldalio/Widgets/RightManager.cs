/*
 * Keeps per-user settings in an XML file under the application folder and reads and writes item
 * values by name. Flags are encoded as "status,volume" strings with GetRight and SetRight, and
 * notify_changed relays changes to notifyrightchanged subscribers. The file path, its folder and
 * the loaded document are cached in static fields on first use and kept for the life of the
 * process. The shared instance field is the usual entry point.
 */
using System.IO;
using System.Xml;
using System;
using Weldalio.Core;


namespace Weldalio.Widgets
{
    public class RightManager
    {
        public RightManager() { }
        public delegate void RightHandler(object o, RightArgs right);
        public event RightHandler notifyrightchanged;

        /// <summary>
        /// Because these are static and set once, the account read on the first call decides the
        /// file for the rest of the process, even if the logged-in account changes later.
        /// </summary>
        private static string file_path = null;
        private static string dic = null;
        private static XmlDocument notes_xml = null;
        public static RightManager instance = new RightManager();

        private string get_user_config_path()
        {
            if (file_path != null)
            {
                return file_path;
            }

            string currentusername = this.get_current_user_name();

            dic = Path.Combine(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"), currentusername), "config");
            file_path = Path.Combine(dic, "config.xml");
            return file_path;
        }

        private string get_current_user_name()
        {
            return CurrentToken.Info.Account;
        }

        /// <summary>
        /// XmlResolver is set to null so loading doesn't fetch external resources. A file that
        /// fails to load is replaced by a freshly built default document, which overwrites it on
        /// disk.
        /// </summary>
        private XmlDocument get_user_config_doc()
        {
            if (notes_xml == null)
            {
                if (File.Exists(get_user_config_path()))
                {
                    notes_xml = new XmlDocument();
                    notes_xml.XmlResolver = null;
                    try
                    {
                        notes_xml.Load(get_user_config_path());
                    }
                    catch (Exception)
                    {
                        notes_xml = null;
                        return create_config_doc();
                    }
                }
                else
                {   
                    return create_config_doc();
                }
            }
            return notes_xml;

        }

        /// <summary>
        /// The default is a weldalio root with a config_flag element holding an item named
        /// fuquan_state with value "1,0" and a second item with no attributes. File.Create creates
        /// or truncates the file, and a failed save is ignored, so the in-memory document is
        /// returned either way.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                XmlElement root = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(root);
                XmlElement ele2 = notes_xml.CreateElement("config_flag");
                root.AppendChild(ele2);

                XmlElement item0 = notes_xml.CreateElement("item");
                ele2.AppendChild(item0);

                XmlElement item1 = notes_xml.CreateElement("item");
                ele2.AppendChild(item1);
                
                XmlAttribute att1 = notes_xml.CreateAttribute("name");
                att1.Value = "fuquan_state";
                item0.Attributes.Append(att1);

                XmlAttribute att2 = notes_xml.CreateAttribute("value");
                att2.Value = "1,0";
                item0.Attributes.Append(att2);

                Directory.CreateDirectory(this.get_dic());
                File.Create(this.get_user_config_path()).Close();
                try
                {
                    notes_xml.Save(get_user_config_path());
                }
                catch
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
        /// Returns an empty string when the item or its value attribute is missing.
        /// </summary>
        public string get_key_value(string key)
        {
            string v = string.Empty;
            XmlDocument doc = get_user_config_doc();
            if (doc != null)
            {
                string xpath = string.Format("/weldalio/config_flag/item[@name='{0}']", key);

                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    XmlAttribute attr = node.Attributes["value"];
                    if (attr != null)
                    {
                        v = attr.Value;
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// "s,v" splits into a status, where "1" is forward, "2" is backward and anything else is
        /// none, and a volume flag, where "1" sets IsVolumeExclude, "0" clears it and anything else
        /// leaves the default. For example, "2,1" gives backward with exclusion on. Parts after the
        /// second are ignored, and a value without a comma sets only the status.
        /// </summary>
        public RightArgs GetRight(string value)
        {
            RightArgs opt = new RightArgs();
            if(value.Contains(","))
            {
                opt.Status = RightStatus.none;
                string[] sp = value.Split(',');
                if (sp[0] == "1")
                {
                    opt.Status = RightStatus.forward;
                }
                if (sp[0] == "2")
                {
                    opt.Status = RightStatus.backward;
                }

                if (!string.IsNullOrEmpty(sp[1]))
                {
                    if (sp[1] == "0")
                    {
                        opt.IsVolumeExclude = false;
                    }
                    if (sp[1] == "1")
                    {
                        opt.IsVolumeExclude = true;
                    }
                }
                return opt;
            }

            opt.Status = RightStatus.none;
            if (value == "1")
            {
                opt.Status = RightStatus.forward;
            }
            if (value == "2")
            {
                opt.Status = RightStatus.backward;
            }

            return opt;         
        }

        /// <summary>
        /// This is the inverse of GetRight: forward without exclusion gives "1,0". A status outside
        /// the three cases leaves the first part empty, giving ",0", which GetRight reads back as
        /// none.
        /// </summary>
        public string SetRight(RightArgs opt)
        {
            string strfuquanflag = "{0},{1}";
            string fuquanstatus = string.Empty;
            switch (opt.Status)
            {
                case RightStatus.none:
                    fuquanstatus = "0";
                    break;
                case RightStatus.forward:
                    fuquanstatus = "1";
                    break;
                case RightStatus.backward:
                    fuquanstatus = "2";
                    break;
                default: break;
            }

            return string.Format(strfuquanflag, fuquanstatus, opt.IsVolumeExclude ? "1" : "0");
        }

        /// <summary>
        /// Only an existing item's existing value attribute is changed, and items are never added.
        /// The result is false only when saving fails: a missing document, item or attribute still
        /// returns true.
        /// </summary>
        public bool write_key_value(string key, string vlue)
        {
            XmlDocument doc = get_user_config_doc();
            if (doc != null)
            {
                string xpath = string.Format("/weldalio/config_flag/item[@name='{0}']", key);
                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    XmlAttribute attr = node.Attributes["value"];
                    if (attr != null)
                    {
                        attr.Value = vlue;
                        try
                        {
                            doc.Save(get_user_config_path());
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

        public void notify_changed(Object o, RightArgs right)
        {
            if (notifyrightchanged != null)
            {
                notifyrightchanged(o, right);
            }
        }
    }
}
