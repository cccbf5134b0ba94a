/*
 * Stores a few per-account alert settings as name/value items in an XML file and keeps one parsed
 * copy in static fields for the whole process. Reads and writes go through get_user_config_doc,
 * which loads the file on first use. If the file is absent, it builds and saves a default document
 * with three items instead. get_key_value and write_key_value then find an item by an XPath match
 * on its name attribute, and a write saves the whole document back at once. Because the path and
 * document are cached statically, they stay tied to the account that was active at first access.
 */
using System;
using System.IO;
using System.Xml;
using Weldalio.Sdk.Apm;

namespace Weldalio.Sdk.StockWarn
{
    class ExtraWarnManger
    {
        public ExtraWarnManger()
        {
        }

        /// <summary>
        /// Set once by get_user_config_path and never reset, so the path keeps the account name
        /// read on the first call.
        /// </summary>
        static private string file_path = null;
        /// <summary>
        /// Directory of the settings file, set as a side effect of get_user_config_path.
        /// </summary>
        static private string dic = null;
        /// <summary>
        /// Shared parsed document; null means not yet loaded, and get_key_value sets it back to
        /// null to force a rebuild.
        /// </summary>
        static private XmlDocument notes_xml = null;
        public static ExtraWarnManger instance = new ExtraWarnManger();

        private string get_user_config_path()
        {
            if (file_path != null)
            {
                return file_path;
            }

            string user_name = get_current_user_name();

            dic = Path.Combine(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"), user_name), "StockWarn");
            file_path = Path.Combine(dic, "CloudWarnSetting.xml");
            return file_path;
        }

        private string get_current_user_name()
        {
            // A null token or null info gives an empty name.
            return NewProtocol.CurrentToken?.Info?.Account ?? string.Empty;
        }

        /// <summary>
        /// Returns the cached document, loading it from disk only once, and replaces a missing file
        /// with the default document. Any error is reported to the APM center and yields null,
        /// which both public callers treat as no settings.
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
                        notes_xml.Load(get_user_config_path());
                    }
                    else
                    {
                        return create_config_doc();
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(ExtraWarnManger), Business = nameof(get_user_config_doc) }, ex);
                return null;
            }

            return notes_xml;
        }

        /// <summary>
        /// Appends &lt;item name="key" value="value"/&gt; under rootNode, using notes_xml as the
        /// node factory, so notes_xml must already be assigned.
        /// </summary>
        private void AddItemToRoot(XmlElement rootNode, string key, string value)
        {
            XmlElement element1 = notes_xml.CreateElement("item");
            rootNode.AppendChild(element1);

            XmlAttribute nameAttr = notes_xml.CreateAttribute("name");
            nameAttr.Value = key;
            element1.Attributes.Append(nameAttr);

            XmlAttribute nameValue = notes_xml.CreateAttribute("value");
            nameValue.Value = value;
            element1.Attributes.Append(nameValue);
        }

        /// <summary>
        /// Builds and saves the defaults only when nothing is cached; otherwise it returns the
        /// cached document and writes nothing.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                XmlElement root = notes_xml.CreateElement("ExtraWarnSetting");
                notes_xml.AppendChild(root);

                AddItemToRoot(root, "is_jihejingjia_warn", "false");
                // Written with the in-memory flag, which is false unless get_key_value has earlier
                // read the stored value as true.
                AddItemToRoot(root, "isCheckCloud", (isCheckCloud ? "true" : "false"));
                AddItemToRoot(root, "ComboTabItemDefaultIndex", "0");

                // dic is already set here because both callers reach this point after
                // get_user_config_path has run.
                Directory.CreateDirectory(dic);
                File.Create(get_user_config_path() ).Close();
                notes_xml.Save(get_user_config_path() );

                return notes_xml;
            }

            return notes_xml;
        }

        public string get_key_value(string key)
        {
            string value = string.Empty;
            XmlDocument xml_doc = get_user_config_doc();
            if (xml_doc != null)
            {
                // For example, key "isCheckCloud" gives
                // /ExtraWarnSetting/item[@name='isCheckCloud'].
                string path = string.Format("/ExtraWarnSetting/item[@name='{0}']", key);
                XmlNode node = xml_doc.SelectSingleNode(path);
                if (node != null)
                {
                    XmlAttribute attr = node.Attributes["value"];
                    if (attr != null)
                    {
                        value = attr.Value;
                        // Reading this key also refreshes the in-memory flag that is used when the
                        // defaults are rebuilt.
                        if (key == "isCheckCloud")
                        {
                            isCheckCloud = value == "true";
                        }
                    }
                }
                else
                {
                    // A missing key discards the cache and rewrites the file with only the three
                    // default items, so any other stored values are lost; the call still returns
                    // an empty string.
                    notes_xml = null;
                    xml_doc = create_config_doc();
                }
            }

            return value;
        }

        /// <summary>
        /// Only existing items are updated. An unknown key writes nothing and still returns true.
        /// An exception returns false.
        /// </summary>
        public bool write_key_value(string key, string vlue)
        {
            try
            {
                XmlDocument xml_doc = get_user_config_doc();
                if (xml_doc != null)
                {
                    string path = string.Format("/ExtraWarnSetting/item[@name='{0}']", key);

                    XmlNode node = xml_doc.SelectSingleNode(path);
                    if (node != null)
                    {

                        XmlAttribute attr = node.Attributes["value"];
                        if (attr != null)
                        {
                            attr.Value = vlue;

                            // Saves the whole document, and only when the item's value attribute
                            // exists.
                            xml_doc.Save(get_user_config_path());
                        }
                    }

                }

            }
            catch(Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(ExtraWarnManger), Business = nameof(write_key_value) }, ex);
                return false;
            }
            return true;


        }

        private bool isCheckCloud = false;
    }
}
