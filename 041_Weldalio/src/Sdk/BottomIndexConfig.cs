/*
 * Keeps a per-user XML file of bottom index choices: a state element with one selection flag per
 * group, and the A, HK, USA, Self and ChinaFutures groups holding items with market, code, name
 * and origin attributes. ConfigDirectoryName must be set first, because it fixes ConfigPath. Every
 * read and write then goes through GetConfigDoc. On first use it caches one XmlDocument in
 * notes_xml by loading the file, migrating a legacy IndexConfig.xml, or building and saving
 * defaults. Getters return empty strings for anything missing, and setters change only existing
 * attributes, saving the whole document after each change.
 */
using System;
using System.Linq;
using System.Xml;

using Weldalio.Core;
using Weldalio.Util;
using System.IO;

using Weldalio.Interface.FuturePro;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 股票底部指数自选组
    /// </summary>
    public class BottomIndexConfig : Weldalio.Interface.FuturePro.IIndexConfig, Weldalio.Sdk.MultiScreen.IMSConfig
    {
        /// <summary>
        /// Nothing is set up here, and ConfigPath stays null until ConfigDirectoryName is assigned,
        /// so that must happen before any other member is used.
        /// </summary>
        public BottomIndexConfig()
        {

        }

        /// <summary>
        /// Shared in-memory document for every method. Null means it is not loaded yet; once set,
        /// it is reused for all later reads and saves instead of rereading the file.
        /// </summary>
        XmlDocument notes_xml = null;
        String file_path;
        string _configDirectoryName;

        /// <summary>
        /// 配置信息文件路径
        /// </summary>
        private string ConfigPath
        {
            get
            {
                return file_path;
            }
            set
            {
                file_path = value;
            }
        }


        /// <summary>
        /// 获取配置信息
        /// </summary>
        /// <returns></returns>
        private XmlDocument GetConfigDoc()
        {
            // The file is read at most once. Later calls return the cached notes_xml even if the
            // file has since changed on disk.
            if (notes_xml == null)
            {
                if (File.Exists(ConfigPath))
                {
                    notes_xml = new XmlDocument();
                    notes_xml.Load(ConfigPath);
                }
                else
                {
                    // Migration runs first so that a copied legacy file fills notes_xml.
                    // create_config_doc then sees a non-null document and returns it unchanged
                    // instead of writing defaults.
                    CopyOldFileToNewPath();
                    return create_config_doc();
                }
            }

            return notes_xml;
        }


        /// <summary>
        /// 创建xml文件
        /// </summary>
        /// <returns></returns>
        private XmlDocument create_config_doc()
        {
            // Builds only when migration left notes_xml null. These defaults fill only the A group
            // and leave HK, USA, Self and ChinaFutures empty, unlike Greate_Default_Doc.
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                XmlElement rootNode = notes_xml.CreateElement(XMLPosition.rootNodeName);
                notes_xml.AppendChild(rootNode); //设置成根节点


                // Only the A group starts selected; the four other flags get NotSeletioned.
                rootNode.AppendChild(MakeStateItem(XMLPosition.Seletioned,
                                                   XMLPosition.NotSeletioned,
                                                   XMLPosition.NotSeletioned,
                                                   XMLPosition.NotSeletioned,
                                                   XMLPosition.NotSeletioned));

                XmlElement aNoeds = notes_xml.CreateElement(XMLPosition.StockA);  //第二个节点添加 A股指数
                rootNode.AppendChild(aNoeds);

                // The A group carries its item count as an attribute, which GetAGoupCount and
                // SetAGoupCount read and change.
                aNoeds.Attributes.Append(makeAttribut(XMLPosition.Acount, XMLPosition.DefaultAcount));

                XmlElement hkNoeds = notes_xml.CreateElement(XMLPosition.HK);  //第三个节点添加 港股指数
                rootNode.AppendChild(hkNoeds);

                XmlElement usaNoeds = notes_xml.CreateElement(XMLPosition.USA); //第四个节点添加 美股指数
                rootNode.AppendChild(usaNoeds);

                XmlElement selfNodes = notes_xml.CreateElement(XMLPosition.Self); //第五个节点添加 自定义指数
                rootNode.AppendChild(selfNodes);

                XmlElement chinaFuturesNoedes = notes_xml.CreateElement(XMLPosition.ChinaFutures);//第六个节点添加 中金所股指
                rootNode.AppendChild(chinaFuturesNoedes);



                //默认数据
                aNoeds.AppendChild(MakeSecondGroupItem("USHI", "1A0001", "沪指", XMLPosition.StockA_one, XMLPosition.IsFromDefault));
                // Items are elements named by the XMLPosition position constants, so they can
                // later be found by name with an XPath under their group.
                aNoeds.AppendChild(MakeSecondGroupItem(Markets.CommodityIndex.ToString(), "850001", "商品指数", XMLPosition.StockA_two, XMLPosition.IsFromDefault));
                aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_three, XMLPosition.IsFromDefault));
                aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_four, XMLPosition.IsFromDefault));
                aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_five, XMLPosition.IsFromDefault));

                //保存
                notes_xml.Save(ConfigPath);


                // The new document is saved to ConfigPath before it is returned, so the file
                // exists after the first call.
                return notes_xml;
            }

            return notes_xml;

        }

        //创建默认数据
        public void Greate_Default_Doc()
        {
            // Unlike create_config_doc, this drops any cached document, rebuilds unconditionally
            // and overwrites the file at ConfigPath.
            notes_xml = new XmlDocument();
            XmlElement rootNode = notes_xml.CreateElement(XMLPosition.rootNodeName);
            notes_xml.AppendChild(rootNode); //设置成根节点


            rootNode.AppendChild(MakeStateItem(XMLPosition.Seletioned,
                                               XMLPosition.NotSeletioned,
                                               XMLPosition.NotSeletioned,
                                               XMLPosition.NotSeletioned,
                                               XMLPosition.NotSeletioned));

            // The group order here puts ChinaFutures before Self. That order does not affect the
            // name-based XPath lookups in this class.
            XmlElement aNoeds = notes_xml.CreateElement(XMLPosition.StockA);  //第二个节点添加 A股指数
            aNoeds.Attributes.Append(makeAttribut(XMLPosition.Acount, XMLPosition.DefaultAcount));
            rootNode.AppendChild(aNoeds);

            XmlElement hkNoeds = notes_xml.CreateElement(XMLPosition.HK);  //第三个节点添加 港股指数
            rootNode.AppendChild(hkNoeds);

            XmlElement usaNoeds = notes_xml.CreateElement(XMLPosition.USA); //第四个节点添加 美股指数
            rootNode.AppendChild(usaNoeds);

            XmlElement chinaFuturesNoedes = notes_xml.CreateElement(XMLPosition.ChinaFutures);//第五个节点添加 中金所股指
            rootNode.AppendChild(chinaFuturesNoedes);

            XmlElement selfNodes = notes_xml.CreateElement(XMLPosition.Self); //第六个节点添加 自定义指数
            rootNode.AppendChild(selfNodes);

            //默认数据
            aNoeds.AppendChild(MakeSecondGroupItem("USHI", "1A0001", "沪指", XMLPosition.StockA_one, XMLPosition.IsFromDefault));
            aNoeds.AppendChild(MakeSecondGroupItem(Markets.CommodityIndex.ToString(), "850001", "商品指数", XMLPosition.StockA_two, XMLPosition.IsFromDefault));
            aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_three, XMLPosition.IsFromDefault));
            aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_four, XMLPosition.IsFromDefault));
            aNoeds.AppendChild(MakeSecondGroupItem("USZI", "399006", "创指", XMLPosition.StockA_five, XMLPosition.IsFromDefault));

            hkNoeds.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "HSZS", "恒生指数", XMLPosition.HK_one, XMLPosition.IsFromDefault));
            hkNoeds.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCCI", "红筹指数", XMLPosition.HK_two, XMLPosition.IsFromDefault));
            hkNoeds.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCEI", "国企指数", XMLPosition.HK_three, XMLPosition.IsFromDefault));

            usaNoeds.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "DJI", "道琼斯", XMLPosition.USA_one, XMLPosition.IsFromDefault));
            usaNoeds.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "IXIC", "纳斯达克", XMLPosition.USA_two, XMLPosition.IsFromDefault));
            usaNoeds.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "SPX", "标普500", XMLPosition.USA_three, XMLPosition.IsFromDefault));


            chinaFuturesNoedes.AppendChild(MakeSecondGroupItem("USHI", "1A0001", "沪指", XMLPosition.ChinaFuturesOne, XMLPosition.IsFromDefault));
            chinaFuturesNoedes.AppendChild(MakeSecondGroupItem(Markets.CommodityIndex.ToString(), "850001", "商品指数", XMLPosition.ChinaFuturesTwo, XMLPosition.IsFromDefault));

            selfNodes.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_one, XMLPosition.IsFromDefault));
            selfNodes.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_two, XMLPosition.IsFromDefault));
            selfNodes.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_three, XMLPosition.IsFromDefault));

            //保存
            notes_xml.Save(ConfigPath);

        }


        /// <summary>
        /// Uses notes_xml as the owner document, so it can run only after notes_xml has been
        /// assigned. Every builder below depends on this.
        /// </summary>
        private XmlAttribute makeAttribut(String name, String value)
        {
            XmlAttribute attri1 = notes_xml.CreateAttribute(name);
            attri1.Value = value;


            return attri1;
        }

        //生成二级分组节点
        private XmlElement MakeSecondGroupItem(String market, String code, String name, String SecondNodeName, String IsWhereFrom)
        {
            XmlAttribute attri1 = makeAttribut(XMLPosition.security_market, market);
            XmlAttribute attri2 = makeAttribut(XMLPosition.security_code, code);
            XmlAttribute attri3 = makeAttribut(XMLPosition.security_name, name);
            XmlAttribute attri4 = makeAttribut(XMLPosition.IsWhereFrom, IsWhereFrom);


            // The element name is the caller's position name, which is how the read and write
            // helpers later find the item.
            XmlElement securitysInfor = notes_xml.CreateElement(SecondNodeName);
            securitysInfor.Attributes.Append(attri1);
            securitysInfor.Attributes.Append(attri2);
            securitysInfor.Attributes.Append(attri3);
            securitysInfor.Attributes.Append(attri4);

            return securitysInfor;

        }

        /// <summary>
        /// 生成各分组的显示状态节点
        /// </summary>
        /// <param name="atrue">默认显示一级A股分组</param>
        /// <param name="hkfalse">默认不显示港股分组</param>
        /// <param name="usafalse">默认不显示美股分组</param>
        /// <param name="selffalse">默认不显示自选分组</param>
        /// <param name="chinaFuturesFalse">默认不显示中金所股指分组</param>
        /// <returns></returns>
        private XmlElement MakeStateItem(String atrue, String hkfalse, String usafalse, String selffalse, String chinaFuturesFalse)
        {

            // Each parameter becomes one selection attribute on the state element, in the order A,
            // HK, USA, Self, ChinaFutures.
            XmlElement configState = notes_xml.CreateElement(XMLPosition.ConfigState);
            XmlAttribute attri1 = makeAttribut(XMLPosition.IsSeletionedStockA, atrue);
            XmlAttribute attri2 = makeAttribut(XMLPosition.IsSeletionedHK, hkfalse);
            XmlAttribute attri3 = makeAttribut(XMLPosition.IsSeletionedUSA, usafalse);
            XmlAttribute attri4 = makeAttribut(XMLPosition.IsSeletionedSelf, selffalse);
            XmlAttribute attri5 = makeAttribut(XMLPosition.IsSelectionedFutures, chinaFuturesFalse);


            configState.Attributes.Append(attri1);
            configState.Attributes.Append(attri2);
            configState.Attributes.Append(attri3);
            configState.Attributes.Append(attri4);
            configState.Attributes.Append(attri5);

            return configState;

        }



        ///读取值
        private string get_key_value_item_with_node(string key, string nodename)
        {

            // Stays empty when the document, the item node or the attribute is missing, so callers
            // can't tell a missing value from an empty one.
            string value = string.Empty;

            XmlDocument doc = GetConfigDoc();
            if (doc != null)
            {

                // Reads only from the A group, whatever node name is passed. The path also assumes
                // the root element is named UserIndexConfig.
                XmlNode nodes_item = doc.SelectSingleNode("/UserIndexConfig/A/" + nodename);
                if (nodes_item != null)
                {

                    XmlAttribute attri1 = nodes_item.Attributes[key];

                    if (attri1 != null)
                    {
                        value = attri1.Value;
                    }

                }
            }


            return value;

        }

        ///写进值
        private bool write_key_value(string name, string value, string parentNodeName, string nodename)
        {


            // The result is true in every case, including when nothing was written.
            XmlDocument doc = GetConfigDoc();
            if (doc != null)
            {
                // Example: parentNodeName "A" and nodename "A2" give the path
                // /UserIndexConfig/A/A2.
                XmlNode node = doc.SelectSingleNode("/UserIndexConfig/" + parentNodeName + "/" + nodename);
                if (node != null)
                {
                    XmlAttribute attri1 = node.Attributes[name];

                    // A missing attribute is not created, so only values already present in the
                    // file can change, and each change saves the whole document at once.
                    if (attri1 != null)
                    {
                        attri1.Value = value;
                        doc.Save(ConfigPath);
                    }

                }
            }

            return true;
        }


        #region A股时数据
        public void SetA_One_Group(string security_code, string security_market, string security_name, string WhereFrom, int index)
        {

            // Each of the four calls saves the file separately, so one update writes it four
            // times. Example: index 3 targets node A3 inside group A.
            write_key_value(XMLPosition.security_code, security_code, "A", "A" + index);
            write_key_value(XMLPosition.security_market, security_market, "A", "A" + index);
            write_key_value(XMLPosition.security_name, security_name, "A", "A" + index);
            write_key_value(XMLPosition.IsWhereFrom, WhereFrom, "A", "A" + index);
        }


        public string GetAGoupCount()
        {
            string value = string.Empty;

            XmlDocument doc = GetConfigDoc();
            if (doc != null)
            {

                // Returns the A group's count attribute as text, or an empty string if the group
                // or attribute is missing.
                XmlNode nodes_item = doc.SelectSingleNode("/UserIndexConfig/A");
                if (nodes_item != null)
                {

                    XmlAttribute attri1 = nodes_item.Attributes[XMLPosition.Acount];

                    if (attri1 != null)
                    {
                        value = attri1.Value;
                    }

                }
            }


            return value;

        }

        public bool SetAGoupCount(string value)
        {

            XmlDocument doc = GetConfigDoc();
            if (doc != null)
            {

                XmlNode nodes_item = doc.SelectSingleNode("/UserIndexConfig/A");
                if (nodes_item != null)
                {

                    // Like write_key_value, this only overwrites an existing count attribute and
                    // returns true whether or not it did.
                    XmlAttribute attri1 = nodes_item.Attributes[XMLPosition.Acount];

                    if (attri1 != null)
                    {
                        attri1.Value = value;
                        doc.Save(ConfigPath);
                    }

                }
            }

            return true;

        }




        #endregion

        #region Index默认数据
        /// <summary>
        /// 获取某一个配置项目的 数据
        /// </summary>
        /// <returns></returns>
        public SecurityInformation GetSecurityInformation(int index)
        {
            // Each read looks up the node named XMLPosition.StockA plus the index inside the A
            // group. Missing values come back empty, and a Security is still built from whatever
            // was found.
            string code = get_key_value_item_with_node(XMLPosition.security_code, XMLPosition.StockA + index);
            string market = get_key_value_item_with_node(XMLPosition.security_market, XMLPosition.StockA + index);
            string name = get_key_value_item_with_node(XMLPosition.security_name, XMLPosition.StockA + index);
            string where = get_key_value_item_with_node(XMLPosition.IsWhereFrom, XMLPosition.StockA + index);

            Security security = new Security(market, code);
            SecurityInformation securityInformation = new SecurityInformation(security, name, where);
            return securityInformation;
        }





        #endregion



        /// <summary>
        /// 配置文件目录
        /// </summary>
        public string ConfigDirectoryName
        {
            get
            {
                return _configDirectoryName;
            }
            set
            {
                // The directory depends on the current user name from Helpers.GetCurUserName and
                // on the assigned configuration name, under the application base directory.
                string userName = Helpers.GetCurUserName();
                _configDirectoryName = value;

                // Example: the value "Screen1" gives
                // BaseDirectory/users/{user}/MultiScreen/Screen1, which is created if absent and
                // holds BottomIndexConfig.xml.
                string directoryPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, String.Format("users/{0}/MultiScreen/{1}", userName, _configDirectoryName));

                if (!System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }
                ConfigPath = System.IO.Path.Combine(directoryPath, "BottomIndexConfig.xml");
                // When the file is absent, GetConfigDoc is called only for its side effect of
                // migrating a legacy file or writing the default file immediately.
                if (!File.Exists(ConfigPath))
                {
                    GetConfigDoc();
                }
                
            }
        }


        /// <summary>
        /// 拷贝老版本的指数配置
        /// </summary>
        private void CopyOldFileToNewPath()
        {
            // Set once the new file is written, so the catch below keeps the loaded document when
            // only the deletion of the old file fails.
            bool saved = false;
            try
            {
                // The legacy file sits directly in the user's folder, above the MultiScreen
                // directories.
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" +
                Helpers.GetCurUserName() + "\\" + "IndexConfig.xml"
                );
                if (File.Exists(path))
                {
                    notes_xml = new XmlDocument();
                    notes_xml.Load(path);
                    // Saving before deleting keeps the legacy settings on disk if the save throws.
                    notes_xml.Save(ConfigPath);
                    saved = true;

                    // After a successful copy the legacy file is removed, so later migrations find
                    // nothing and fall back to defaults.
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                // A failure before the new file is saved clears the partly loaded document, so
                // the caller falls back to building defaults.
                if (!saved)
                {
                    notes_xml = null;
                }
            } 
        }
    }
}
