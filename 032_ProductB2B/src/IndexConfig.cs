/*
 * Keeps a per-user XML file of index slots in four groups (A, HK, USA, Self), plus a State element
 * that records which group is selected. IndexConfig loads the document once, or builds defaults
 * and writes them out, into the static field notes_xml. Every instance, including the static
 * instance field, reads and edits that one in-memory document. Reads look up
 * "/UserIndexConfig/{group}/{slot}" and return an attribute value, or an empty string when
 * anything is missing. Writes go through write_key_value or SetConfigState, which change one
 * attribute and then save the whole document to disk. Higher-level getters combine a slot's
 * market, code, name and isfrom attributes into SecurityInformation objects.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Product.B2B
{
    /// <summary>
    /// Holds the element names, attribute names and stored string values that define the document's
    /// layout. The fields are mutable statics read both when building documents and when looking
    /// nodes up. rootNodeName and StockA are also written out literally in several XPath strings
    /// below, so renaming them here alone would make those lookups miss.
    /// </summary>
    public static class XMLPosition
    {
        public static string rootNodeName = "UserIndexConfig";
        public static string StockA = "A";
        /// <summary>
        /// Attribute on the A element. It holds, as a string, how many A slots were generated when
        /// the defaults were built.
        /// </summary>
        public static string Acount = "A_count";
        /// <summary>
        /// AitemXmlElements names its generated elements StockA plus a 1-based counter, so these
        /// slot names must stay equal to "A" followed by n. Otherwise the get_A and set_A helpers
        /// will not find the generated elements.
        /// </summary>
        public static string StockA_one = "A1";
        public static string StockA_two = "A2";
        public static string StockA_three = "A3";
        public static string StockA_four = "A4";
        public static string StockA_five = "A5";

        public static string HK = "HK";
        public static string HK_one = "H1";
        public static string HK_two = "H2";
        public static string HK_three = "H3";

        
        public static string USA = "USA";
        public static string USA_one = "U1";
        public static string USA_two = "U2";
        public static string USA_three = "U3";

        public static string Self = "Self";
        public static string Self_one = "S1";
        public static string Self_two = "S2";
        public static string Self_three = "S3";



        /// <summary>
        /// Name of the element directly under the root that carries one attribute per group. Each
        /// attribute holds Seletioned or NotSeletioned.
        /// </summary>
        public static string ConfigState = "State";
        public static string IsSeletionedStockA = "A_seletioned";
        public static string IsSeletionedHK = "HK_seletioned";
        public static string IsSeletionedUSA = "USA_seletioned";
        public static string IsSeletionedSelf = "Self_seletioned";

        /// <summary>
        /// Selection flags are stored as these exact strings. IsWhichSeletioned uses ordinal
        /// Equals, so a value such as "True" reads as not selected.
        /// </summary>
        public static string Seletioned = "true";
        public static string NotSeletioned = "false";

        /// <summary>
        /// Attribute names written on every slot element, in the order market, code, name and
        /// isfrom, by MakeSecondGroupItem.
        /// </summary>
        public static string security_market = "market";
        public static string security_code = "code";
        public static string security_name = "name";
        public static string IsWhereFrom = "isfrom";
        public static string IsFromDefault = "default";
        public static string IsFromUser = "user";
        /// <summary>
        /// The quote bar board's sources (IsWhereFrom.txt, IsWhereFrom.userCtrl), in the values the
        /// library's XMLPosition gives them.
        /// </summary>
        public static string IsFromTxt = "txt";
        public static string IsFromUserControl = "userControl";
    }
       /// <summary>
       /// Reads and writes the per-user index configuration through the shared static document.
       /// Callers normally go through the static instance field at the bottom of the class.
       /// </summary>
       public class IndexConfig
       {
           /// <summary>
           /// Loads or creates the document as soon as the object is built. Any exception is
           /// swallowed, so construction never fails. A failed load leaves notes_xml null, and the
           /// next accessor call tries again.
           /// </summary>
           public IndexConfig()
           {
               try
               {
                   get_user_config_doc();
               }
               catch (Exception) { }
           }
        /// <summary>
        /// Cached full path, static like the document. The user name is read only on the first
        /// call, and every later call and instance reuses that path.
        /// </summary>
        private static string file_path = null;
        private string get_user_config_path()
        {
            if (file_path != null)
             {
                 return file_path;
             }
            string user_name = Weldalio.Sdk.Helpers.GetCurUserName();            
             file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + user_name + @"\IndexConfig.xml");
             return file_path;
        }
        /// <summary>
        /// The single in-memory document shared by all instances. Every setter edits this tree, and
        /// SaveDoc writes the whole tree back to the file.
        /// </summary>
        private static XmlDocument notes_xml = null;
        /// <summary>
        /// Returns the cached document when present. Otherwise it loads the file if it exists, or
        /// builds and saves the defaults if it does not. Load exceptions are not caught here and
        /// reach the caller.
        /// </summary>
        public XmlDocument get_user_config_doc()
        {
            if (notes_xml == null)
            {
               if (File.Exists(get_user_config_path()))
                {
                    // The field is assigned only after Load succeeds. If Load throws on a malformed
                    // file, nothing is cached and a later call tries the load again.
                    XmlDocument loaded = new XmlDocument();
                    loaded.Load(get_user_config_path());
                    notes_xml = loaded;
                } else
                {
                    // create_config_doc assigns notes_xml itself, so the next call takes the
                    // cached path instead of rebuilding.
                    return create_config_doc();
                }
            }
            return notes_xml;
        }



        //默认的几个证券
        private List<XmlElement> AitemXmlElements
        {
            // Builds new A slot elements on every read, one per entry of
            // BottomNormalSecurityIndex. The elements are created through notes_xml, so that field
            // must already hold a document. The elements stay detached until a caller appends
            // them. Example: three entries produce A1, A2 and A3, each with isfrom "default".
            get
            {
                List<XmlElement> lst = new List<XmlElement>();
                int act = 0;
                foreach (KeyValuePair<Security, string> each in B2BProduct.TabConfig.BottomNormalSecurityIndex)
                {
                    Security sec = each.Key;
                    string secname = each.Value;
                    // Pre-increment makes the names 1-based: the first entry becomes "A1", not
                    // "A0".
                    string endName = string.Format("{0}{1}", XMLPosition.StockA, ++act);
                    XmlElement item = MakeSecondGroupItem(sec.Market.ToString(), sec.Code.ToString(), secname, endName, XMLPosition.IsFromDefault);
                    lst.Add(item);
                }
                return lst;
            }
        }
        /// <summary>
        /// Builds the default tree only when nothing is cached. If a document is already held, it
        /// is returned unchanged and the file is not touched.
        /// </summary>
        private XmlDocument create_config_doc()
        {
            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();
                
                XmlElement rootElement = notes_xml.CreateElement(XMLPosition.rootNodeName);
                notes_xml.AppendChild(rootElement);
                // Initial selection: A is selected and HK, USA and Self are not.
                rootElement.AppendChild(MakeStateItem(XMLPosition.Seletioned, XMLPosition.NotSeletioned, XMLPosition.NotSeletioned, XMLPosition.NotSeletioned));


                XmlElement stockA = notes_xml.CreateElement(XMLPosition.StockA);
                rootElement.AppendChild(stockA);
                List<XmlElement> lst = AitemXmlElements;
                // The A_count attribute equals however many default A entries were generated, not
                // the number of A slot names defined in XMLPosition.
                stockA.Attributes.Append(makeAttribut(XMLPosition.Acount, lst.Count.ToString()));

                XmlElement stockHK = notes_xml.CreateElement(XMLPosition.HK);
                rootElement.AppendChild(stockHK);


                XmlElement stockUSA = notes_xml.CreateElement(XMLPosition.USA);
                rootElement.AppendChild(stockUSA);

                XmlElement self = notes_xml.CreateElement(XMLPosition.Self);
                rootElement.AppendChild(self);

                foreach(XmlElement item in lst)
                {
                    stockA.AppendChild(item);
                }


                // HK and USA each get three fixed default slots. Each slot carries the market,
                // code and name given here and isfrom "default".
                stockHK.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "HSZS", "恒生指数", XMLPosition.HK_one, XMLPosition.IsFromDefault));
                stockHK.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCCI", "红筹指数", XMLPosition.HK_two, XMLPosition.IsFromDefault));
                stockHK.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCEI", "国企指数", XMLPosition.HK_three, XMLPosition.IsFromDefault));

                stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "DJI", "道琼斯", XMLPosition.USA_one, XMLPosition.IsFromDefault));
                stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "IXIC", "纳斯达克", XMLPosition.USA_two, XMLPosition.IsFromDefault));
                stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "SPX", "标普500", XMLPosition.USA_three, XMLPosition.IsFromDefault));

                // The Self slots are created with empty market, code and name, so that the S1–S3
                // elements exist for the readers and writers below.
                self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_one, XMLPosition.IsFromDefault));
                self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_two, XMLPosition.IsFromDefault));
                self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_three, XMLPosition.IsFromDefault));

                // Creates or truncates the file before SaveDoc writes it. If File.Create throws,
                // notes_xml is already set, so later calls return the unsaved in-memory defaults.
                File.Create(get_user_config_path()).Close();
                SaveDoc();
                return notes_xml;
            } else
            {
                return notes_xml;
            }
            
        }
        /// <summary>
        /// Unconditionally replaces the cached document with a fresh default tree and overwrites
        /// the file. Any user edits are discarded. The result has the same structure as
        /// create_config_doc: adding the count attribute before or after attaching A does not
        /// change the output.
        /// </summary>
        public XmlDocument Greate_Default_Doc()
        {

            notes_xml = new XmlDocument();

            XmlElement rootElement = notes_xml.CreateElement(XMLPosition.rootNodeName);
            notes_xml.AppendChild(rootElement);
            rootElement.AppendChild(MakeStateItem(XMLPosition.Seletioned, XMLPosition.NotSeletioned, XMLPosition.NotSeletioned, XMLPosition.NotSeletioned));


            XmlElement stockA = notes_xml.CreateElement(XMLPosition.StockA);
            List<XmlElement> lst = AitemXmlElements;
            stockA.Attributes.Append(makeAttribut(XMLPosition.Acount, lst.Count.ToString()));
            rootElement.AppendChild(stockA);

            XmlElement stockHK = notes_xml.CreateElement(XMLPosition.HK);
            rootElement.AppendChild(stockHK);


            XmlElement stockUSA = notes_xml.CreateElement(XMLPosition.USA);
            rootElement.AppendChild(stockUSA);

            XmlElement self = notes_xml.CreateElement(XMLPosition.Self);
            rootElement.AppendChild(self);

            foreach (XmlElement item in lst)
            {
                stockA.AppendChild(item);
            }


            stockHK.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "HSZS", "恒生指数", XMLPosition.HK_one, XMLPosition.IsFromDefault));
            stockHK.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCCI", "红筹指数", XMLPosition.HK_two, XMLPosition.IsFromDefault));
            stockHK.AppendChild(MakeSecondGroupItem(Markets.HongkongIndex.ToString(), "HSCEI", "国企指数", XMLPosition.HK_three, XMLPosition.IsFromDefault));

            stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "DJI", "道琼斯", XMLPosition.USA_one, XMLPosition.IsFromDefault));
            stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "IXIC", "纳斯达克", XMLPosition.USA_two, XMLPosition.IsFromDefault));
            stockUSA.AppendChild(MakeSecondGroupItem(Markets.UsaIndex.ToString(), "SPX", "标普500", XMLPosition.USA_three, XMLPosition.IsFromDefault));

            self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_one, XMLPosition.IsFromDefault));
            self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_two, XMLPosition.IsFromDefault));
            self.AppendChild(MakeSecondGroupItem("", "", "", XMLPosition.Self_three, XMLPosition.IsFromDefault));

            File.Create(get_user_config_path()).Close();
            SaveDoc();
            return notes_xml;
        }

        /// <summary>
        /// Writes the entire cached document to the user path. A failure is logged and swallowed,
        /// so the file can fall behind memory and callers get no signal.
        /// </summary>
        private void SaveDoc()
        {
            if (notes_xml != null)
            {
                try
                {
                    notes_xml.Save(get_user_config_path());
                } catch (Exception)
                {
                    Logger.Error("IndexConfig读写错误", true);
                }
            }
        }


        //****************************************************主逻辑
        private XmlAttribute makeAttribut(string name, string value)
        {
            XmlAttribute item = notes_xml.CreateAttribute(name);
            item.Value = value;
            return item;
        }

        /// <summary>
        /// Returns a detached slot element named SecondNodeName. It carries market, code, name and
        /// isfrom attributes in that order. The caller decides which group element it goes under.
        /// </summary>
        private XmlElement MakeSecondGroupItem(string market, string code, string name, string SecondNodeName, string IsWhereFrom)
        {
            XmlElement item = notes_xml.CreateElement(SecondNodeName);
            XmlAttribute attmarket = this.makeAttribut(XMLPosition.security_market, market);
            XmlAttribute attcode = this.makeAttribut(XMLPosition.security_code, code);
            XmlAttribute attname = this.makeAttribut(XMLPosition.security_name, name);
            XmlAttribute attIsWhereFrom = this.makeAttribut(XMLPosition.IsWhereFrom, IsWhereFrom);
            item.Attributes.Append(attmarket);
            item.Attributes.Append(attcode);
            item.Attributes.Append(attname);
            item.Attributes.Append(attIsWhereFrom);
            return item;
        }
        /// <summary>
        /// Builds the State element with one flag attribute per group. The parameter names describe
        /// the default values, but any strings passed are stored as given.
        /// </summary>
        private XmlElement MakeStateItem(string atrue, string hkfalse, string usafalse, string selffalse)
        {
            XmlElement item = notes_xml.CreateElement(XMLPosition.ConfigState);
            


            XmlAttribute att1 = this.makeAttribut(XMLPosition.IsSeletionedStockA, atrue);
            XmlAttribute att2 = this.makeAttribut(XMLPosition.IsSeletionedHK, hkfalse);
            XmlAttribute att3 = this.makeAttribut(XMLPosition.IsSeletionedUSA, usafalse);
            XmlAttribute att4 = this.makeAttribut(XMLPosition.IsSeletionedSelf, selffalse);
            item.Attributes.Append(att1);
            item.Attributes.Append(att2);
            item.Attributes.Append(att3);
            item.Attributes.Append(att4);

            return item;
        }
        
        /// <summary>
        /// Reads the attribute named key from the A1 slot only, whatever key is asked for. It
        /// returns an empty string when the document, the A1 element or the attribute is missing.
        /// </summary>
        public string get_key_value_item(string key)
        {
            string value = string.Empty;
            XmlDocument doc = this.get_user_config_doc();
            if (doc != null)
            {

                XmlNode node = doc.SelectSingleNode(string.Format("/UserIndexConfig/A/A1"));
                if (node != null)
                {
                    XmlAttribute att = node.Attributes[key];
                    if (att != null)
                    {
                        value = att.Value;
                    }
                }
                
            }
            return value;
        }

        /// <summary>
        /// General attribute reader. The path is built by plain concatenation, so parentNodeName
        /// and nodename must be valid XPath step names. Example: key "code", parent "HK", node "H2"
        /// looks up /UserIndexConfig/HK/H2 and returns its code attribute, or "" if the element or
        /// attribute is absent.
        /// </summary>
        private string get_key_value_item_with_node(string key, string parentNodeName, string nodename)
        {
            string value = string.Empty;
            XmlDocument doc = this.get_user_config_doc();
            if (doc != null)
            {

                XmlNode node = doc.SelectSingleNode(string.Format("/UserIndexConfig/" + parentNodeName + "/" + nodename));
                if (node != null)
                {
                    XmlAttribute att = node.Attributes[key];
                    if (att != null)
                    {
                        value = att.Value;
                    }
                }

            }
            return value;
        }

        /// <summary>
        /// Each get wrapper fixes the group and slot for get_key_value_item_with_node. An A4 or A5
        /// element exists only if the defaults had at least that many entries or a setter later
        /// created it. Otherwise these wrappers return "".
        /// </summary>
        public string get_A1_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.StockA, XMLPosition.StockA_one);
        }
        public string get_A2_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.StockA, XMLPosition.StockA_two);
        }
        public string get_A3_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.StockA, XMLPosition.StockA_three);
        }
        public string get_A4_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.StockA, XMLPosition.StockA_four);
        }
        public string get_A5_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.StockA, XMLPosition.StockA_five);
        }
        public string get_H1_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.HK, XMLPosition.HK_one);
        }
        public string get_H2_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.HK, XMLPosition.HK_two);
        }
        public string get_H3_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.HK, XMLPosition.HK_three);
        }
        public string get_U1_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.USA, XMLPosition.USA_one);
        }
        public string get_U2_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.USA, XMLPosition.USA_two);
        }
        public string get_U3_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.USA, XMLPosition.USA_three);
        }
        public string get_S1_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.Self, XMLPosition.Self_one);
        }
        public string get_S2_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.Self, XMLPosition.Self_two);
        }
        public string get_S3_value(string name)
        {
            return get_key_value_item_with_node(name, XMLPosition.Self, XMLPosition.Self_three);
        }




        //写Value
        private bool write_key_value(string name, string value, string parentNodeName, string nodename)
        {
            XmlDocument doc = this.get_user_config_doc();
            if (doc != null)
            {

                XmlNode node = doc.SelectSingleNode(string.Format("/UserIndexConfig/" + parentNodeName + "/" + nodename));
                if (node == null)
                {
                    // A missing slot is appended under its existing group. The new element starts
                    // with no attributes, and attributes are added one by one as each name is
                    // written.
                    node = CreateNode(doc, "/UserIndexConfig/" + parentNodeName, nodename);
                }
                if (node != null)
                {
                    XmlAttribute att = node.Attributes[name];
                    if (att == null)
                    {
                        att = doc.CreateAttribute(name);
                        node.Attributes.Append(att);
                    }
                    if (att != null)
                    {
                        att.Value = value;
                        SaveDoc();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Appends an empty element named nodeName under the first node matching path. It returns
        /// null if that parent is absent or if anything throws, for example an invalid element
        /// name.
        /// </summary>
        private XmlNode CreateNode(XmlDocument xml, string path, string nodeName)
        {
            try
            {
                XmlNode xmlNode = xml.SelectSingleNode(path);
                if (xmlNode == null)
                {
                    return null;
                }
                XmlElement element = xml.CreateElement(nodeName);
                return xmlNode.AppendChild(element);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Private write wrappers that fix the group and slot passed to write_key_value. Like the
        /// readers, they map A1–A5, H1–H3, U1–U3 and S1–S3.
        /// </summary>
        private bool set_A1_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.StockA, XMLPosition.StockA_one);
        }
        private bool set_A2_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.StockA, XMLPosition.StockA_two);
        }
        private bool set_A3_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.StockA, XMLPosition.StockA_three);
        }
        private bool set_A4_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.StockA, XMLPosition.StockA_four);
        }
        private bool set_A5_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.StockA, XMLPosition.StockA_five);
        }
        private bool set_H1_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.HK, XMLPosition.HK_one);
        }
        private bool set_H2_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.HK, XMLPosition.HK_two);
        }
        private bool set_H3_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.HK, XMLPosition.HK_three);
        }
        private bool set_U1_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.USA, XMLPosition.USA_one);
        }
        private bool set_U2_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.USA, XMLPosition.USA_two);
        }
        private bool set_U3_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.USA, XMLPosition.USA_three);
        }
        private bool set_S1_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.Self, XMLPosition.Self_one);
        }
        private bool set_S2_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.Self, XMLPosition.Self_two);
        }
        private bool set_S3_value(string name, string value)
        {
            return write_key_value(name, value, XMLPosition.Self, XMLPosition.Self_three);
        }
        /// <summary>
        /// Writes market, code and name into whatever group and slot the caller names, creating the
        /// slot if needed. The isfrom attribute is left as it was. This causes three separate
        /// saves.
        /// </summary>
        public void Set_XML_Value_With_Security(Security sec, string SecurityName, string Parentlockcation, string location)
        {
            this.write_key_value(XMLPosition.security_market, sec.Market.ToString(), Parentlockcation, location);
            this.write_key_value(XMLPosition.security_code, sec.Code.ToString(), Parentlockcation, location);
            this.write_key_value(XMLPosition.security_name, SecurityName, Parentlockcation, location);
        }
        /// <summary>
        /// Builds a list from the first three slots of the named group. Any value other than A, HK
        /// or USA falls through to Self. A null parentNode throws on Equals, and the exception is
        /// caught, giving an empty list. Missing attributes arrive as empty strings and are passed
        /// straight into Security and SecurityInformation.
        /// </summary>
        public List<SecurityInformation> Get_SecuirtyInformationList_With_XMLPosition(string parentNode)
        {
            List<SecurityInformation> lst = new List<SecurityInformation>();
            try
            {
                if (parentNode.Equals(XMLPosition.StockA))
                {
                    // Only A1–A3 are read here, even when A_count or the A4 and A5 slots say there
                    // are more A entries.
                    string nameone = this.get_A1_value(XMLPosition.security_name);
                    string codeone = this.get_A1_value(XMLPosition.security_code);
                    string marketone = this.get_A1_value(XMLPosition.security_market);
                    string isfromone = this.get_A1_value(XMLPosition.IsWhereFrom);


                    string nametwo = this.get_A2_value(XMLPosition.security_name);
                    string codetwo = this.get_A2_value(XMLPosition.security_code);
                    string markettwo = this.get_A2_value(XMLPosition.security_market);
                    string isfromtwo = this.get_A2_value(XMLPosition.IsWhereFrom);


                    string namethree = this.get_A3_value(XMLPosition.security_name);
                    string codethree = this.get_A3_value(XMLPosition.security_code);
                    string marketthree = this.get_A3_value(XMLPosition.security_market);
                    string isfromthree = this.get_A3_value(XMLPosition.IsWhereFrom);



                    Security securityOne = new Security(marketone, codeone);
                    Security securitytwo = new Security(markettwo, codetwo);
                    Security securitythree = new Security(marketthree, codethree);
                    if (securityOne != null)
                    {
                        lst.Add(new SecurityInformation(securityOne, nameone, isfromone));
                    }
                   
                    if (securitytwo != null)
                    {
                        lst.Add(new SecurityInformation(securitytwo, nametwo, isfromtwo));
                    }
                    
                    if (securitythree != null)
                    {
                        lst.Add(new SecurityInformation(securitythree, namethree, isfromthree));
                    }
                    
                }
                else if (parentNode.Equals(XMLPosition.HK))
                {
                    string nameone = this.get_H1_value(XMLPosition.security_name);
                    string codeone = this.get_H1_value(XMLPosition.security_code);
                    string marketone = this.get_H1_value(XMLPosition.security_market);
                    string isfromone = this.get_H1_value(XMLPosition.IsWhereFrom);


                    string nametwo = this.get_H2_value(XMLPosition.security_name);
                    string codetwo = this.get_H2_value(XMLPosition.security_code);
                    string markettwo = this.get_H2_value(XMLPosition.security_market);
                    string isfromtwo = this.get_H2_value(XMLPosition.IsWhereFrom);


                    string namethree = this.get_H3_value(XMLPosition.security_name);
                    string codethree = this.get_H3_value(XMLPosition.security_code);
                    string marketthree = this.get_H3_value(XMLPosition.security_market);
                    string isfromthree = this.get_H3_value(XMLPosition.IsWhereFrom);
                    Security securityOne = new Security(marketone, codeone);
                    Security securitytwo = new Security(markettwo, codetwo);
                    Security securitythree = new Security(marketthree, codethree);
                    if (securityOne != null)
                    {
                        lst.Add(new SecurityInformation(securityOne, nameone, isfromone));
                    }

                    if (securitytwo != null)
                    {
                        lst.Add(new SecurityInformation(securitytwo, nametwo, isfromtwo));
                    }

                    if (securitythree != null)
                    {
                        lst.Add(new SecurityInformation(securitythree, namethree, isfromthree));
                    }
                }
                else if (parentNode.Equals(XMLPosition.USA))
                {
                    string nameone = this.get_U1_value(XMLPosition.security_name);
                    string codeone = this.get_U1_value(XMLPosition.security_code);
                    string marketone = this.get_U1_value(XMLPosition.security_market);
                    string isfromone = this.get_U1_value(XMLPosition.IsWhereFrom);


                    string nametwo = this.get_U2_value(XMLPosition.security_name);
                    string codetwo = this.get_U2_value(XMLPosition.security_code);
                    string markettwo = this.get_U2_value(XMLPosition.security_market);
                    string isfromtwo = this.get_U2_value(XMLPosition.IsWhereFrom);


                    string namethree = this.get_U3_value(XMLPosition.security_name);
                    string codethree = this.get_U3_value(XMLPosition.security_code);
                    string marketthree = this.get_U3_value(XMLPosition.security_market);
                    string isfromthree = this.get_U3_value(XMLPosition.IsWhereFrom);

                   

                    Security securityOne = new Security(marketone, codeone);
                    Security securitytwo = new Security(markettwo, codetwo);
                    Security securitythree = new Security(marketthree, codethree);
                    if (securityOne != null)
                    {
                        lst.Add(new SecurityInformation(securityOne, nameone, isfromone));
                    }

                    if (securitytwo != null)
                    {
                        lst.Add(new SecurityInformation(securitytwo, nametwo, isfromtwo));
                    }

                    if (securitythree != null)
                    {
                        lst.Add(new SecurityInformation(securitythree, namethree, isfromthree));
                    }
                }
                else
                {
                    string nameone = this.get_S1_value(XMLPosition.security_name);
                    string codeone = this.get_S1_value(XMLPosition.security_code);
                    string marketone = this.get_S1_value(XMLPosition.security_market);
                    string isfromone = this.get_S1_value(XMLPosition.IsWhereFrom);


                    string nametwo = this.get_S2_value(XMLPosition.security_name);
                    string codetwo = this.get_S2_value(XMLPosition.security_code);
                    string markettwo = this.get_S2_value(XMLPosition.security_market);
                    string isfromtwo = this.get_S2_value(XMLPosition.IsWhereFrom);


                    string namethree = this.get_S3_value(XMLPosition.security_name);
                    string codethree = this.get_S3_value(XMLPosition.security_code);
                    string marketthree = this.get_S3_value(XMLPosition.security_market);
                    string isfromthree = this.get_S3_value(XMLPosition.IsWhereFrom);



                    Security securityOne = new Security(marketone, codeone);
                    Security securitytwo = new Security(markettwo, codetwo);
                    Security securitythree = new Security(marketthree, codethree);
                    if (securityOne != null)
                    {
                        lst.Add(new SecurityInformation(securityOne, nameone, isfromone));
                    }

                    if (securitytwo != null)
                    {
                        lst.Add(new SecurityInformation(securitytwo, nametwo, isfromtwo));
                    }

                    if (securitythree != null)
                    {
                        lst.Add(new SecurityInformation(securitythree, namethree, isfromthree));
                    }
                }
            } catch
            {

            }
            

            return lst;
        }
        /// <summary>
        /// Returns one State flag by attribute name. It returns "" when the State element or
        /// attribute is missing, or if reading throws.
        /// </summary>
        public string getIndexConfigState(string key)
        {
            string value = string.Empty;
            try
            {
                XmlDocument _document = this.get_user_config_doc();
                if (_document != null)
                {
                    XmlNode node1 = _document.SelectSingleNode("/UserIndexConfig/" + XMLPosition.ConfigState);
                    if (node1 != null)
                    {
                        XmlAttribute att = node1.Attributes[key];
                        if (att != null)
                        {
                            value = att.Value;
                        }
                    }
                }
                return value;
            } catch (Exception)
            {
                return value;
            }
            
        }
        /// <summary>
        /// Checks groups in the fixed order A, HK, USA, Self and returns the first whose flag is
        /// exactly "true". If several are set, A wins. If none is set, it returns the literal
        /// "error, nothing", which callers must compare against.
        /// </summary>
        public string WhereIsSeletioned()
        {
            string value1 = this.getIndexConfigState(XMLPosition.IsSeletionedHK);
            string value2 = this.getIndexConfigState(XMLPosition.IsSeletionedStockA);
            string value3 = this.getIndexConfigState(XMLPosition.IsSeletionedUSA);
            string value4 = this.getIndexConfigState(XMLPosition.IsSeletionedSelf);
            if (this.IsWhichSeletioned(value2))
            {
                return XMLPosition.StockA;
            } else if (this.IsWhichSeletioned(value1))
            {
                return XMLPosition.HK;
            } else if (this.IsWhichSeletioned(value3))
            {
                return XMLPosition.USA;
            } else if (this.IsWhichSeletioned(value4))
            {
                return XMLPosition.Self;
            } else
            {
                return "error, nothing";
            }
        }
        /// <summary>
        /// Only the exact Seletioned string counts as true. NotSeletioned, an empty string and any
        /// other value all give false.
        /// </summary>
        private bool IsWhichSeletioned(string str)
        {
            if (str.Equals(XMLPosition.Seletioned))
            {
                return true;
            } else if (str.Equals(XMLPosition.NotSeletioned))
            {
                return false;
            }

            return false;
        } 
        /// <summary>
        /// Changes an existing State attribute and saves. An unknown key, or a missing State
        /// element, is ignored silently with no save.
        /// </summary>
        public void SetConfigState(string key, string value)
        {
            XmlDocument _document = this.get_user_config_doc();
            if (_document != null)
            {
                XmlNode node1 = _document.SelectSingleNode("/UserIndexConfig/" + XMLPosition.ConfigState);
                if (node1 != null)
                {
                    XmlAttribute att = node1.Attributes[key];
                    if (att != null)
                    {
                        att.Value = value;
                        SaveDoc();
                    }
                }
            }
        }
        /// <summary>
        /// Makes A the only selected group by writing all four flags. Each SetConfigState call
        /// saves, so this writes the file four times. The HK, USA and Self variants below follow
        /// the same pattern.
        /// </summary>
        public void SetStateA()
        {
            SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.Seletioned);
            SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.NotSeletioned);
        }
        public void SetStateHK()
        {
            SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.Seletioned);
            SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.NotSeletioned);

        }
        public void SetStateUSA()
        {
            SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.Seletioned);
            SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.NotSeletioned);
        }
        public void setStateSelf()
        {
            SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.NotSeletioned);
            SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.Seletioned);
        }
        /// <summary>
        /// The parameters arrive as code, market, name, whereFrom, while the writes go market
        /// first. The A group setters also write isfrom. The HK, USA and Self setters below write
        /// only code, market and name, leaving isfrom unchanged.
        /// </summary>
        public void SetA_One_Group(string security_code, string security_market, string security_name, string WhereFrom)
        {
            set_A1_value(XMLPosition.security_market, security_market);
            set_A1_value(XMLPosition.security_code, security_code);
            set_A1_value(XMLPosition.security_name, security_name);
            set_A1_value(XMLPosition.IsWhereFrom, WhereFrom);
        }
        public void SetA_Two_Group(string security_code, string security_market, string security_name, string whereFrom)
        {
            set_A2_value(XMLPosition.security_market, security_market);
            set_A2_value(XMLPosition.security_code, security_code);
            set_A2_value(XMLPosition.security_name, security_name);
            set_A2_value(XMLPosition.IsWhereFrom, whereFrom);
        }
        public void SetA_Three_Group(string security_code, string security_market, string security_name, string whereFrom)
        {
            set_A3_value(XMLPosition.security_market, security_market);
            set_A3_value(XMLPosition.security_code, security_code);
            set_A3_value(XMLPosition.security_name, security_name);
            set_A3_value(XMLPosition.IsWhereFrom, whereFrom);
        }
        public void SetA_Four_Group(string security_code, string security_market, string security_name, string whereFrom)
        {
            set_A4_value(XMLPosition.security_market, security_market);
            set_A4_value(XMLPosition.security_code, security_code);
            set_A4_value(XMLPosition.security_name, security_name);
            set_A4_value(XMLPosition.IsWhereFrom, whereFrom);
        } 
        public void SetA_Five_Group(string security_code, string security_market, string security_name, string whereFrom)
        {
            set_A5_value(XMLPosition.security_market, security_market);
            set_A5_value(XMLPosition.security_code, security_code);
            set_A5_value(XMLPosition.security_name, security_name);
            set_A5_value(XMLPosition.IsWhereFrom, whereFrom);
        }
        /// <summary>
        /// Three writes and three saves to slot H1, creating the slot if it is missing. The other
        /// HK, USA and Self group setters differ only in their target slot.
        /// </summary>
        public void SetHK_One_Group(string security_code, string security_market, string security_name)
        {
            set_H1_value(XMLPosition.security_code, security_code);
            set_H1_value(XMLPosition.security_market, security_market);
            set_H1_value(XMLPosition.security_name, security_name);
        }
        public void SetHK_Two_Group(string security_code, string security_market, string security_name)
        {
            set_H2_value(XMLPosition.security_code, security_code);
            set_H2_value(XMLPosition.security_market, security_market);
            set_H2_value(XMLPosition.security_name, security_name);
        }
        public void SetHK_Three_Group(string security_code, string security_market, string security_name)
        {
            set_H3_value(XMLPosition.security_code, security_code);
            set_H3_value(XMLPosition.security_market, security_market);
            set_H3_value(XMLPosition.security_name, security_name);
        }

        public void SetUSA_One_Group(string security_code, string security_market, string security_name)
        {
            set_U1_value(XMLPosition.security_code, security_code);
            set_U1_value(XMLPosition.security_market, security_market);
            set_U1_value(XMLPosition.security_name, security_name);
        }
        public void SetUSA_Two_Group(string security_code, string security_market, string security_name)
        {
            set_U2_value(XMLPosition.security_code, security_code);
            set_U2_value(XMLPosition.security_market, security_market);
            set_U2_value(XMLPosition.security_name, security_name);
        }
        public void SetUSA_Three_Group(string security_code, string security_market, string security_name)
        {
            set_U3_value(XMLPosition.security_code, security_code);
            set_U3_value(XMLPosition.security_market, security_market);
            set_U3_value(XMLPosition.security_name, security_name);
        }

        public void SetSelf_One_Group(string security_code, string security_market, string security_name)
        {
            set_S1_value(XMLPosition.security_code, security_code);
            set_S1_value(XMLPosition.security_market, security_market);
            set_S1_value(XMLPosition.security_name, security_name);
        }
        public void SetSelf_Two_Group(string security_code, string security_market, string security_name)
        {
            set_S2_value(XMLPosition.security_code, security_code);
            set_S2_value(XMLPosition.security_market, security_market);
            set_S2_value(XMLPosition.security_name, security_name);
        }
        public void SetSelf_Three_Group(string security_code, string security_market, string security_name)
        {
            set_S3_value(XMLPosition.security_code, security_code);
            set_S3_value(XMLPosition.security_market, security_market);
            set_S3_value(XMLPosition.security_name, security_name);
        }








        /// <summary>
        /// Returns the A_count attribute as the raw string stored in the file, or "" when the A
        /// element or attribute is missing.
        /// </summary>
        public string GetAGoupCount()
        {
        
          
            string value = string.Empty;
            XmlDocument _document = this.get_user_config_doc();
            if (_document != null)
            {
                XmlNode node1 = _document.SelectSingleNode("/UserIndexConfig/A");
                if (node1 != null)
                {
                    XmlAttribute att = node1.Attributes[XMLPosition.Acount];
                    if (att != null)
                    {
                        value = att.Value;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Changes only an existing A_count attribute and saves. It neither adds nor removes A slot
        /// elements, and a missing attribute is left absent.
        /// </summary>
        public bool SetAGoupCount(string value)
        {
            XmlDocument _document = this.get_user_config_doc();
            if (_document != null)
            {
                XmlNode node1 = _document.SelectSingleNode("/UserIndexConfig/A");
                if (node1 != null)
                {
                    XmlAttribute att = node1.Attributes[XMLPosition.Acount];
                    if (att != null)
                    {
                        att.Value = value;
                        SaveDoc();
                    }
                }
            }
            return true;
        }




        /// <summary>
        /// Combines the four A1 attributes into one SecurityInformation. Missing attributes become
        /// empty strings rather than nulls. The A2–A5 variants below read their own slots the same
        /// way.
        /// </summary>
        public SecurityInformation GetA_One_SecurityInformation()
        {
            string code = this.get_A1_value(XMLPosition.security_code);
            string market = this.get_A1_value(XMLPosition.security_market);
            string name = this.get_A1_value(XMLPosition.security_name);
            string from = this.get_A1_value(XMLPosition.IsWhereFrom);
            return new SecurityInformation(new Security(market, code), name, from);
        }
        public SecurityInformation GetA_Two_SecurityInformation()
        {
            string code = this.get_A2_value(XMLPosition.security_code);
            string market = this.get_A2_value(XMLPosition.security_market);
            string name = this.get_A2_value(XMLPosition.security_name);
            string from = this.get_A2_value(XMLPosition.IsWhereFrom);
            return new SecurityInformation(new Security(market, code), name, from);
        }
        public SecurityInformation GetA_Three_SecurityInformation()
        {
            string code = this.get_A3_value(XMLPosition.security_code);
            string market = this.get_A3_value(XMLPosition.security_market);
            string name = this.get_A3_value(XMLPosition.security_name);
            string from = this.get_A3_value(XMLPosition.IsWhereFrom);
            return new SecurityInformation(new Security(market, code), name, from);
        }
        public SecurityInformation GetA_Four_SecurityInformation()
        {
            string code = this.get_A4_value(XMLPosition.security_code);
            string market = this.get_A4_value(XMLPosition.security_market);
            string name = this.get_A4_value(XMLPosition.security_name);
            string from = this.get_A4_value(XMLPosition.IsWhereFrom);
            return new SecurityInformation(new Security(market, code), name, from);
        }
        public SecurityInformation GetA_Five_SecurityInformation()
        {
            string code = this.get_A5_value(XMLPosition.security_code);
            string market = this.get_A5_value(XMLPosition.security_market);
            string name = this.get_A5_value(XMLPosition.security_name);
            string from = this.get_A5_value(XMLPosition.IsWhereFrom);
            return new SecurityInformation(new Security(market, code), name, from);
        }
            
        /// <summary>
        /// Static initialization runs the constructor, so the first use of IndexConfig loads or
        /// creates the user's file. Later instances share the same static document and path.
        /// </summary>
        public static IndexConfig instance = new IndexConfig();
       
    }
}
