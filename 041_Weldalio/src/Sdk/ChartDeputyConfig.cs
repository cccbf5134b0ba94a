/*
 * Keeps per-user chart layout settings for multi-screen pages in an XML file, with each setting
 * held as the value attribute of an element at layout_set/layout_btn_state/{page}/{key}. Setting
 * ConfigDirectoryName picks the file path and, if the file is absent, writes a default document
 * with six pages; GetConfigDoc then loads and caches that document on first use. Readers find the
 * element and parse its comma-separated value into a string, a list or a dictionary; when the
 * element is absent they insert a default and save at once. Writers rewrite an existing value
 * attribute and save the whole document, with node lookups, edits and saves serialized on one
 * lock. The Get…Config and SaveDeputyConfig methods catch every exception and return an empty
 * result, nothing, or false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Weldalio.Sdk.MultiScreen;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Sdk
{
    public class ChartDeputyConfig : IMSConfig
    {
        #region 主副图中间部分layout布局配置到配置文件中
        /// <summary>
        /// Held around node lookups, edits and saves on the shared document; GetConfigDoc itself is
        /// called before the lock is taken.
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// Filled by GetConfigDoc the first time it loads an existing file; nothing in this class
        /// resets it once loaded.
        /// </summary>
        private XmlDocument notes_xml;

        /// <summary>
        /// Wraps file_path, which stays null until ConfigDirectoryName is set; until then
        /// GetConfigDoc finds no file and CreateConfigDoc's save to a null path throws, so every
        /// getter and save gives its empty result or false.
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

        private string _configDirectoryName = null;
        public string ConfigDirectoryName
        {
            get
            {
                return _configDirectoryName;
            }
            set
            {
                string loginUserName = Helpers.GetCurUserName();
                _configDirectoryName = value;
                // The directory is users/{name from Helpers.GetCurUserName}/MultiScreen/{value}
                // under the application base directory, created on each assignment when it is
                // missing.
                string dicPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("users/{0}/MultiScreen/{1}", loginUserName, _configDirectoryName));
                if (!Directory.Exists(dicPath)) Directory.CreateDirectory(dicPath);
                ConfigPath = Path.Combine(dicPath, "ChartDeputyConfig.xml");
                // When nothing is cached yet, GetConfigDoc writes the default file here; its
                // result is discarded, and since the generated document is not cached, the next
                // access loads it back from disk.
                if (!File.Exists(ConfigPath)) this.GetConfigDoc();
            }
        }

        string file_path = null;

        /// <summary>
        /// Returns the cached document, or loads it from ConfigPath when the file exists; when the
        /// file is absent it builds and saves a default via CreateConfigDoc without caching it. A
        /// malformed file makes Load throw, which the public callers catch.
        /// </summary>
        private XmlDocument GetConfigDoc()
        {
            if (this.notes_xml == null)
            {
                if (File.Exists(ConfigPath))
                {
                    this.notes_xml = new XmlDocument();
                    this.notes_xml.Load(ConfigPath);
                }
                else
                {
                    return CreateConfigDoc();
                }
            }
            return this.notes_xml;
        }


        /// <summary>
        /// 主图是可多选的，需要拆分显示，传进来的value是成交量,金额等，呼叫本接
        ///口，传的key是"trend_index","candle_index"
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public List<string> GetCandleMainIndicatorOrderConfig(string pageInfo, string Key)
        {
            // Returns an ordered list parsed by GetCandleMainIndicatorConfigValue, with empty
            // entries dropped and names translated. An element without a value attribute, an empty
            // pageInfo or any exception gives an empty list.
            try
            {
                if (string.IsNullOrEmpty(pageInfo))
                    return new List<string>();
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", pageInfo, Key);
                XmlDocument config = GetConfigDoc();
                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);
                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            return GetCandleMainIndicatorConfigValue(attribute.Value);
                        }
                    }
                    else
                    {
                        // The default is stored under the same path, so the next call finds the
                        // element; keys that GetDeputyDefaultLayOutValue does not list get an
                        // empty string, which parses to an empty list.
                        string defaultKey = string.Format("layout_set/layout_btn_state/{0}/{1}", pageInfo, Key);
                        string defaultValue = ChartDeputyConfig.GetDeputyDefaultLayOutValue(pageInfo, Key);
                        AddOneLayOutConfiguration(defaultKey, defaultValue);
                        return GetCandleMainIndicatorConfigValue(defaultValue);
                    }
                }
                return new List<string>();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// 主图是可多选的，需要拆分显示，传进来的value是成交量,金额等:比例，
        /// 呼叫本接口，传的key是"trend_index","candle_index"，
        /// 本接口比上面方法增加一个拆分比例
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetCandleMainIndicatorOrderConfigDic(string pageInfo, string Key)
        {
            // Same lookup and default insertion as GetCandleMainIndicatorOrderConfig, but entries
            // are parsed as name:value pairs; a repeated name after translation throws, and the
            // catch returns an empty dictionary.
            try
            {
                if (string.IsNullOrEmpty(pageInfo))
                    return new Dictionary<string, string>();
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", pageInfo, Key);
                XmlDocument config = GetConfigDoc();
                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);
                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            return GetCandleMainIndicatorConfigValueDic(attribute.Value);
                        }
                    }
                    else
                    {
                        string defaultKey = string.Format("layout_set/layout_btn_state/{0}/{1}", pageInfo, Key);
                        string defaultValue = ChartDeputyConfig.GetDeputyDefaultLayOutValue(pageInfo, Key);
                        AddOneLayOutConfiguration(defaultKey, defaultValue);
                        return GetCandleMainIndicatorConfigValueDic(defaultValue);
                    }
                }
                return new Dictionary<string, string>();
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Returns the raw value text without parsing. Unlike the other readers, a missing element
        /// takes its default from GetDefaultLayOutValue, e.g. candle_index gives "volume,MA", which
        /// is stored and returned as is.
        /// </summary>
        public string GetDeputyConfig(string PageInfo, string Key)
        {
            try
            {
                if (string.IsNullOrEmpty(PageInfo))
                    return string.Empty;
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);

                XmlDocument config = GetConfigDoc();

                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);

                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            return attribute.Value;
                        }
                    }
                    else
                    {
                        string defaultKey = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                        string defaultValue = ChartDeputyConfig.GetDefaultLayOutValue(PageInfo, Key);
                        AddOneLayOutConfiguration(defaultKey, defaultValue);
                        return defaultValue;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses proportions with GetDicConfig, e.g. "Master:8,volume:3" yields two entries with
        /// translated names and values 8 and 3. An entry without ':', a non-numeric number or a
        /// repeated name throws there, and the catch returns an empty dictionary.
        /// </summary>
        public Dictionary<string, double> GetDeputyProportionConfig(string PageInfo, string Key)
        {
            try
            {
                if (string.IsNullOrEmpty(PageInfo))
                    return new Dictionary<string, double>();
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                XmlDocument config = GetConfigDoc();
                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);

                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            return GetDicConfig(attribute.Value);
                        }
                    }
                    else
                    {
                        string defaultKey = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                        string defaultValue = ChartDeputyConfig.GetDeputyDefaultLayOutValue(PageInfo, Key);
                        AddOneLayOutConfiguration(defaultKey, defaultValue);
                        return GetDicConfig(defaultValue); ;
                    }
                }
                return new Dictionary<string, double>();
            }
            catch
            {
                return new Dictionary<string, double>();
            }
        }

        /// <summary>
        /// Replaces the value of an existing element with the text from DicConvertToConfigValue; a
        /// missing element or attribute is not created, but the document is still saved. Names are
        /// written as given, without the translation the readers apply.
        /// </summary>
        public void SaveDeputyConfig(Dictionary<string, double> dicProportionRecord, string PageInfo, string Key)
        {
            try
            {
                if (string.IsNullOrEmpty(PageInfo))
                    return;
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                XmlDocument config = this.GetConfigDoc();

                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);

                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            attribute.Value = DicConvertToConfigValue(dicProportionRecord);
                        }
                    }
                    config.Save(this.ConfigPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes name:value pairs in orderList order. List entries absent from the dictionary are
        /// skipped, and dictionary entries not in the list are dropped: {MA:"1", volume:"2"} with
        /// [volume, MA, BOLL] stores "volume:2,MA:1". A null orderList with a non-null dictionary
        /// throws and is caught, so nothing is saved.
        /// </summary>
        public void SaveDeputyConfig(Dictionary<string, string> dicProportionRecord, string PageInfo, string Key, List<string> orderList)
        {
            try
            {
                if (string.IsNullOrEmpty(PageInfo))
                    return;
                string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                XmlDocument config = this.GetConfigDoc();

                lock (_sync)
                {
                    XmlNode node = config.SelectSingleNode(configuration_str);

                    if (node != null)
                    {
                        XmlAttribute attribute = node.Attributes["value"];
                        if (attribute != null)
                        {
                            attribute.Value = DicConvertToConfigValue(dicProportionRecord, orderList);
                        }
                    }
                    config.Save(this.ConfigPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds or removes one entry in the comma-separated value after mapping it through
        /// resetvalue; earlier copies and empty entries are removed first. PageInfo is not checked
        /// for empty here. A missing element changes nothing, but the document is still saved and
        /// true is returned; any exception returns false.
        /// </summary>
        public bool SaveDeputyConfig(string PageInfo, string Key, string value, bool isChecked)
        {
            try
            {
                XmlDocument config = this.GetConfigDoc();
                value = resetvalue(value);
                lock (_sync)
                {
                    string configuration_str = string.Format("layout_set/layout_btn_state/{0}/{1}", PageInfo, Key);
                    XmlNode node = config.SelectSingleNode(configuration_str);

                    if (node != null)
                    {
                        XmlElement xmlEl = (XmlElement)node;
                        string attributeValue = xmlEl.GetAttribute("value");

                        string[] oldValue = attributeValue.Split(',');

                        String newValue = string.Empty;

                        if (isChecked)
                        {
                            foreach (var item in oldValue)
                            {
                                if (!string.IsNullOrEmpty(item) && value != item)
                                    newValue += item + ",";
                            }
                            // The trailing comma of newValue plus this one leaves an empty entry:
                            // "volume,MA" with "BOLL" checked becomes "volume,MA,,BOLL", and an
                            // empty old value gives ",BOLL". GetCandleMainIndicatorConfigValue
                            // drops such empty entries when reading.
                            xmlEl.SetAttribute("value", newValue + "," + value);
                        }
                        else
                        {
                            foreach (var item in oldValue)
                            {
                                if (!string.IsNullOrEmpty(item) && value != item)
                                    newValue += item + ",";
                            }
                            // Unchecking keeps the trailing comma: "volume,MA" without "MA"
                            // becomes "volume,".
                            xmlEl.SetAttribute("value", newValue);
                        }
                    }
                    config.Save(this.file_path);
                }
            }
            catch (Exception ex)
            {
                if (ex is System.IO.IOException)
                    return false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the Chinese display labels below to the stored keys; any other string is returned
        /// unchanged. A null value fails every == test and then throws at Equals, which
        /// SaveDeputyConfig turns into false.
        /// </summary>
        public string resetvalue(string value)
        {
            if (value == "成交量")
            {
                value = "volume";
            }
            else if (value == "成交额")
            {
                value = "amount";
            }
            else if (value == "主力")
            {
                value = "zhuli";
            }
            else if (value == "持仓量")
            {
                value = "position";
            }
            else if (value == "牛熊线")
            {
                value = "BBI";
            }
            else if (value == "神奇九转")
            {
                value = "9zhuan";
            }
            else if (value == "多空线")
            {
                value = "DKX";
            }else if (value.Equals("基差"))
            {
                value = "basis";
            }
            return value;
        }

        /// <summary>
        /// Writes "key:number" pairs joined by commas, with the trailing comma trimmed. A null or
        /// empty dictionary gives "". The number text uses the invariant culture, and GetDicConfig
        /// parses it with the invariant culture.
        /// </summary>
        private string DicConvertToConfigValue(Dictionary<string, double> dicProportionRecord)
        {
            string strconfig = string.Empty;
            if (dicProportionRecord != null)
            {
                foreach (var item in dicProportionRecord.Keys)
                {
                    strconfig += item + ":" + dicProportionRecord[item].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                }
            }
            return strconfig.Trim(',');
        }



        /// <summary>
        /// A null dictionary gives an empty string. Values are written verbatim, so they must not
        /// contain ',' or ':', the characters readers split on.
        /// </summary>
        private string DicConvertToConfigValue(Dictionary<string, string> dicProportionRecord, List<string> orderList)
        {
            string strconfig = string.Empty;
            if (dicProportionRecord != null)
            {
                foreach (string item in orderList)
                {
                    if (dicProportionRecord.ContainsKey(item))
                    {
                        strconfig += item + ":" + dicProportionRecord[item] + ",";
                    }
                }
            }
            return strconfig.Trim(',');
        }

        /// <summary>
        /// Turns "name:number,..." into a dictionary. Names known to IndicatorKeyToPackName go
        /// through GetTurnBtnContent, others through ChartHelpers.RecoverValue, and numbers are
        /// parsed with the invariant culture. Empty entries are not skipped, so "a:1,,b:2" throws
        /// at index 1, as do a missing ':' and a repeated name; this method does not catch.
        /// </summary>
        public Dictionary<string, double> GetDicConfig(string configValue)
        {
            Dictionary<string, double> dicProportionRecord = new Dictionary<string, double>();
            if (string.IsNullOrEmpty(configValue))
                return dicProportionRecord;

            string[] configArr = configValue.Split(new char[] { ',' });

            if (configArr.Length > 0)
            {
                Array.ForEach(configArr, o =>
                {
                    string key;

                    if (IndicatorConfig.Instance.IndicatorKeyToPackName.ContainsKey(o.Split(':')[0]))
                    {
                        key = GetTurnBtnContent(o.Split(':')[0]);
                    }
                    else
                    {
                        key = ChartHelpers.RecoverValue(o.Split(':')[0]);
                    }

                    dicProportionRecord.Add(key, Convert.ToDouble(o.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));
                });
            }
            return dicProportionRecord;
        }

        /// <summary>
        ///  获取K线主图排序
        /// </summary>
        /// <param name="configVal"></param>
        /// <returns></returns>
        public List<string> GetCandleMainIndicatorConfigValue(string configVal)
        {
            // Keeps stored order and duplicates: "volume,,MA" gives two entries, each translated
            // as in GetDicConfig. No ':' parsing happens here, so a name:value entry is looked up
            // whole.
            List<string> candleMainIndicatorKeys = new List<string>();
            if (string.IsNullOrEmpty(configVal))
                return candleMainIndicatorKeys;
            string btnContent = "";
            string[] arr = configVal.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in arr)
            {
                if (IndicatorConfig.Instance.IndicatorKeyToPackName.ContainsKey(item))
                {
                    btnContent = GetTurnBtnContent(item);
                }
                else
                {
                    btnContent = ChartHelpers.RecoverValue(item);
                }
                candleMainIndicatorKeys.Add(btnContent);
            }
            return candleMainIndicatorKeys;
        }

        /// <summary>
        /// Accepts entries of one or two ':'-separated parts and defaults the value to "1":
        /// "volume:2,MA" gives volume→"2" and MA→"1", with names translated. "volume:" splits to
        /// one part and also gets "1"; entries of three or more parts are skipped. A repeated
        /// translated name makes Add throw.
        /// </summary>
        public Dictionary<string, string> GetCandleMainIndicatorConfigValueDic(string configVal)
        {
            Dictionary<string, string> candleMainIndicatorKeys = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(configVal))
                return candleMainIndicatorKeys;
            string btnContent = "";
            string[] arr = configVal.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in arr)
            {
                string[] itemArr = item.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (itemArr.Length >= 1 && itemArr.Length <= 2)
                {
                    if (IndicatorConfig.Instance.IndicatorKeyToPackName.ContainsKey(itemArr[0]))
                    {
                        btnContent = GetTurnBtnContent(itemArr[0]);
                    }
                    else
                    {
                        btnContent = ChartHelpers.RecoverValue(itemArr[0]);
                    }

                    string btnValue = "1";
                    if (itemArr.Length == 2)
                    {
                        btnValue = itemArr[1];
                    }
                    candleMainIndicatorKeys.Add(btnContent, btnValue);
                }
            }
            return candleMainIndicatorKeys;
        }

        /// <summary>
        /// 把传过来的str所代表的中文翻译出来，否则这个方法没用了
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetTurnBtnContent(string str)
        {
            // On a miss, TryGetValue sets str to null, and the saved original is returned instead;
            // the same happens when the mapped value is null.
            string defaultStr = str;
            IndicatorConfig.Instance.IndicatorKeyToPackName.TryGetValue(str, out str);
            if (str == null)
            {
                str = defaultStr;
            }
            return str;
        }


        #region 重写了layout布局默认配置
        /// <summary>
        /// 添加layOut布局配置（主副布局，主图指标的添加切换都用这个方法）
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="value"></param>
        private void AddOneLayOutConfiguration(string configuration, string value)
        {
            // Uses the first four '/'-separated segments as the root, section, page and key
            // element names, creates the section and page elements if absent, then appends a new
            // key element and saves. It does not check for an existing key element; each shown
            // caller calls it only after its own lookup found none, while holding _sync. A missing
            // root element throws, and the callers catch that.
            XmlDocument config = GetConfigDoc();
            string[] arrConfiguration = configuration.Split(new char[1] { '/' });
            if (arrConfiguration.Length < 4)
            {
                return;
            }
            string root = arrConfiguration[0];
            string layoutBtnState = arrConfiguration[1];
            string page = arrConfiguration[2];
            string flagKey = arrConfiguration[3];
            XmlNode node_layoutBtnState = config.SelectSingleNode(root);
            XmlNode node_layoutBtnState_page = node_layoutBtnState.SelectSingleNode(layoutBtnState);
            if (node_layoutBtnState_page == null)
            {
                node_layoutBtnState_page = config.CreateElement(layoutBtnState);
                node_layoutBtnState.AppendChild(node_layoutBtnState_page);
            }

            XmlNode layoutBtnState_page_desc = node_layoutBtnState_page.SelectSingleNode(page);
            if (layoutBtnState_page_desc == null)
            {
                layoutBtnState_page_desc = config.CreateElement(page);
                node_layoutBtnState_page.AppendChild(layoutBtnState_page_desc);
            }

            XmlElement element1 = config.CreateElement(flagKey);
            element1.SetAttribute("value", value);
            layoutBtnState_page_desc.AppendChild(element1);
            // The save happens here, so an inserted default persists even if the calling reader
            // then fails while parsing it.
            config.Save(this.file_path);
        }


        /// <summary>
        /// Defaults for GetDeputyConfig: trend_index gives "volume", candle_index "volume,MA", and
        /// any other key an empty string.
        /// </summary>
        public static string GetDefaultLayOutValue(string page, string key)
        {
            switch (key)
            {
                case "trend_index":
                    return "volume";
                case "candle_index":
                    return "volume,MA";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Defaults for the other readers. Both deputy keys give "Master:8,volume:3", which
        /// GetDicConfig reads as two name:number pairs. The order key, the last-visible keys and
        /// any unlisted key, including trend_index and candle_index, give an empty string.
        /// </summary>
        public static string GetDeputyDefaultLayOutValue(string page, string key)
        {
            switch (key)
            {
                case "trend_deputy":
                    return "Master:8,volume:3";
                case "candle_deputy":
                    return "Master:8,volume:3";
                //主图顺序 
                case "candle_main_indicator_order":
                    return "";
                //如果用户有多选，要把最后可见指标存下来，以防重绘时恢复异常
                case "candle_main_indicator_last_visible":
                    return "";
                case "candle_vice_indicator_last_visible":
                    return "";
                case "trend_main_indicator_last_visible":
                    return "";
                case "trend_vice_indicator_last_visible":
                    return "";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Builds one page element with nine child settings. A new file's pages start with these
        /// values; the deputy values here use "MasterChart" and a Chinese label where
        /// GetDeputyDefaultLayOutValue uses "Master" and "volume". Those static defaults apply only
        /// to elements missing later, such as on a page not created here.
        /// </summary>
        private XmlElement CreateDefaultNode(XmlDocument xml, string Name)
        {
            XmlElement chartbox_flag = xml.CreateElement(Name);

            XmlElement trend_deputy = xml.CreateElement("trend_deputy");
            trend_deputy.SetAttribute("value", "MasterChart:8,成交量:3");

            XmlElement trend_index = xml.CreateElement("trend_index");
            trend_index.SetAttribute("value", "volume");

            XmlElement candle_deputy = xml.CreateElement("candle_deputy");
            candle_deputy.SetAttribute("value", "MasterChart:8,成交量:3");
            XmlElement candle_index = xml.CreateElement("candle_index");
            candle_index.SetAttribute("value", "volume,MA");

            XmlElement cntKLineMain = xml.CreateElement("candle_main_indicator_order");
            cntKLineMain.SetAttribute("value", "");

            XmlElement cntKLineMainLastVisible = xml.CreateElement("candle_main_indicator_last_visible");
            cntKLineMainLastVisible.SetAttribute("value", "");

            XmlElement cntKLineViceLastVisible = xml.CreateElement("candle_vice_indicator_last_visible");
            cntKLineViceLastVisible.SetAttribute("value", "");

            XmlElement cntTrendMainLastVisible = xml.CreateElement("trend_main_indicator_last_visible");
            cntTrendMainLastVisible.SetAttribute("value", "");

            XmlElement cntTrendViceLastVisible = xml.CreateElement("trend_vice_indicator_last_visible");
            cntTrendViceLastVisible.SetAttribute("value", "");

            chartbox_flag.AppendChild(trend_index);
            chartbox_flag.AppendChild(trend_deputy);
            chartbox_flag.AppendChild(candle_index);
            chartbox_flag.AppendChild(candle_deputy);
            chartbox_flag.AppendChild(cntKLineMain);
            chartbox_flag.AppendChild(cntKLineMainLastVisible);
            chartbox_flag.AppendChild(cntKLineViceLastVisible);
            chartbox_flag.AppendChild(cntTrendMainLastVisible);
            chartbox_flag.AppendChild(cntTrendViceLastVisible);

            return chartbox_flag;
        }

        /// <summary>
        /// 根据系统默认生成一份layout布局配置
        /// </summary>
        private XmlDocument CreateConfigDoc()
        {
            // Builds layout_set/layout_btn_state with the pages SHSZ, INDEX, Fund, Global,
            // Exchange and GoldSpot, saves it to ConfigPath and returns it.
            XmlDocument xml = new XmlDocument();

            //create-root
            XmlElement root = xml.CreateElement("layout_set");
            xml.AppendChild(root);

            XmlElement node_layoutBtnState = xml.CreateElement("layout_btn_state");
            root.AppendChild(node_layoutBtnState);
            //sha-shen
            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "SHSZ"));

            //zhi-shu
            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "INDEX"));

            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "Fund"));

            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "Global"));

            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "Exchange"));

            node_layoutBtnState.AppendChild(CreateDefaultNode(xml, "GoldSpot"));

            xml.Save(this.ConfigPath);
            return xml;
        }
        # endregion

        #endregion
    }
}
