/*
 * Keeps per-user settings in an XML file at users/<account>/config/config.xml under the
 * application base directory, where named items are read and written by key. It also converts
 * price-adjustment settings between RightArgs and a "status,flag" string. The path and the loaded
 * document are cached in static fields on first use, so the account is read from
 * NewProtocol.CurrentToken only once and later calls reuse it. A missing or unloadable file is
 * replaced by a default document that is saved straight away. Market checks decide whether the
 * adjustment options apply to a security, and notifyrightchanged passes changes to listeners.
 */
namespace Weldalio.Sdk {
    using Weldalio.DataModel.Business;
    using Weldalio.Util;
    using System;
    using System.IO;
    using System.Xml;
using Weldalio.Core;

    public class RightManager {
        private static string file_path = null;
        private static string dic = null;
        private static XmlDocument notes_xml = null;
        /// <summary>
        /// The caches are static, so this shared instance and any other instance all use the same
        /// path and document.
        /// </summary>
        public static RightManager instance = new RightManager();

        private string get_user_config_path() {
            if (file_path != null) {
                return file_path;
            }
            string current_user_name = get_current_user_name();
            dic = Path.Combine(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users"), current_user_name), "config");
            file_path = Path.Combine(dic, "config.xml");
            return file_path;
        }

        private string get_current_user_name() {
            return NewProtocol.CurrentToken.Info.Account;
        }

        private XmlDocument get_user_config_doc() {
            if (notes_xml == null) {
                if (File.Exists(get_user_config_path())) {
                    notes_xml = new XmlDocument();
                    try {
                        notes_xml.Load(get_user_config_path());
                        return notes_xml;
                    }
                    catch (Exception) {
                        // The field must be cleared first because create_config_doc builds a new
                        // document only when notes_xml is null. Otherwise it would return the
                        // partly loaded document.
                        notes_xml = null;
                        return create_config_doc();
                    }
                }
                return create_config_doc();
            }
            return notes_xml;
        }

        /// <summary>
        /// Builds &lt;weldalio&gt;&lt;config_flag&gt;&lt;item name="fuquan_state"
        /// value="1,0"/&gt;&lt;item/&gt;&lt;/config_flag&gt;&lt;/weldalio&gt;. The second item has
        /// no attributes. GetRight reads "1,0" as Front with IsVolumeExclude false.
        /// </summary>
        private XmlDocument create_config_doc() {
            if (notes_xml == null) {
                notes_xml = new XmlDocument();
                XmlElement node = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(node);
                XmlElement element = notes_xml.CreateElement("config_flag");
                node.AppendChild(element);
                XmlElement newChild = notes_xml.CreateElement("item");
                element.AppendChild(newChild);
                XmlElement element4 = notes_xml.CreateElement("item");
                element.AppendChild(element4);
                XmlAttribute attribute = notes_xml.CreateAttribute("name");
                attribute.Value = "fuquan_state";
                newChild.Attributes.Append(attribute);
                XmlAttribute attribute2 = notes_xml.CreateAttribute("value");
                attribute2.Value = "1,0";
                newChild.Attributes.Append(attribute2);
                // dic is already set at this point because get_user_config_doc calls
                // get_user_config_path before it reaches this method.
                Directory.CreateDirectory(get_dic());
                // File.Create creates or truncates the file, and its handle is closed before
                // XmlSave writes to the same path.
                File.Create(get_user_config_path()).Close();
                WeldalioFileHelper.XmlSave(notes_xml, get_user_config_path());
                return notes_xml;
            }
            return notes_xml;
        }

        private string get_dic() {
            return dic;
        }

        /// <summary>
        /// Returns an empty string when the item or its value attribute is absent. The key is
        /// placed inside a single-quoted XPath literal, so a key containing an apostrophe breaks
        /// the expression.
        /// </summary>
        public string get_key_value(string key) {
            string str = string.Empty;
            XmlDocument userConfigDoc = get_user_config_doc();
            if (userConfigDoc != null) {
                string xpath = $"/weldalio/config_flag/item[@name='{key}']";
                XmlNode node = userConfigDoc.SelectSingleNode(xpath);
                if (node != null) {
                    XmlAttribute attribute = node.Attributes["value"];
                    if (attribute != null) {
                        str = attribute.Value;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// "2,1" gives Back with IsVolumeExclude true, and "1" gives Front with IsVolumeExclude
        /// left at its default. A first part other than "1" or "2", such as "0,1", gives None. A
        /// second part other than "0" or "1", including the empty part of "1,", leaves
        /// IsVolumeExclude unchanged.
        /// </summary>
        public RightArgs GetRight(string value) {
            RightArgs args = new RightArgs();
            if (value.Contains(",")) {
                args.Status = RightStatus.None;
                string[] strArray = value.Split(',');
                if (strArray[0] == "1") {
                    args.Status = RightStatus.Front;
                }
                if (strArray[0] == "2") {
                    args.Status = RightStatus.Back;
                }
                if (!string.IsNullOrEmpty(strArray[1])) {
                    if (strArray[1] == "0") {
                        args.IsVolumeExclude = false;
                    }
                    if (strArray[1] == "1") {
                        args.IsVolumeExclude = true;
                    }
                }
                return args;
            }
            args.Status = RightStatus.None;
            if (value == "1") {
                args.Status = RightStatus.Front;
            }
            if (value == "2") {
                args.Status = RightStatus.Back;
            }
            return args;
        }

        /// <summary>
        /// This is the inverse of GetRight: Back with IsVolumeExclude true gives "2,1". A status
        /// outside the three cases produces an empty first part, such as ",0".
        /// </summary>
        public string SetRight(RightArgs opt) {
            string str = "{0},{1}";
            string status = string.Empty;
            switch (opt.Status) {
                case RightStatus.None:
                    status = "0";
                    break;

                case RightStatus.Front:
                    status = "1";
                    break;

                case RightStatus.Back:
                    status = "2";
                    break;
            }
            return string.Format(str, status, opt.IsVolumeExclude ? "1" : "0");
        }

        /// <summary>
        /// Returns false only when saving fails. A missing item or value attribute returns true
        /// without writing anything, and no new item is created.
        /// </summary>
        public bool write_key_value(string key, string vlue) {
            XmlDocument userConfigDoc = get_user_config_doc();
            if (userConfigDoc != null) {
                string xpath = $"/weldalio/config_flag/item[@name='{key}']";
                XmlNode node = userConfigDoc.SelectSingleNode(xpath);
                if (node != null) {
                    XmlAttribute attribute = node.Attributes["value"];
                    if (attribute != null) {
                        attribute.Value = vlue;
                        if (!WeldalioFileHelper.XmlSave(userConfigDoc, get_user_config_path())) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Subscribers run synchronously on the caller's thread; with no subscribers this does
        /// nothing.
        /// </summary>
        public void notify_changed(object o, RightArgs right) {
            if (this.notifyrightchanged != null) {
                this.notifyrightchanged(o, right);
            }
        }

        /// <summary>
        /// True only for markets outside the listed index, foreign-exchange, bond and board-index
        /// markets, and not futures or spot, precious metal, option or IsNeedReveal markets.
        /// </summary>
        public bool ShowRight(Security security)
        {
            return (security.Market.IsNotOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.HongkongIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry, Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.UZZI, Markets.USKI, Markets.UZKI, Markets.NewThreeBoardIndex) && !security.Market.IsFutureOrSpot() && !security.Market.Equals(Markets.PreciousMetal) && !security.Market.IsOption() && !security.Market.IsNeedReveal());

        }

        /// <summary>
        /// Backward adjustment is withheld only for JalsavanIndex.
        /// </summary>
        public bool EnableHouFuQuan(Security security) {
            return security.Market.IsNotOneOf(Markets.JalsavanIndex);
        }

        public string GetActionMsg(Security security) {
            // Every market except JalsavanIndex gets the plain candlestick label.
            if (!security.Market.Equals(Markets.JalsavanIndex)) {
                return "K线";
            }
            return "同指K线";
        }

        public event RightHandler notifyrightchanged;

        public delegate void RightHandler(object o, RightArgs right);
    }
}
