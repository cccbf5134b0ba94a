/*
 * Keeps multi-screen layout settings for the current user in an XML file whose root holds a
 * CommonNode element of named values. Assigning ConfigDirectoryName makes the object usable: it
 * creates the per-user folder, then either loads the existing file or writes a fresh skeleton and
 * runs InitSomeNodesValueHandle. Plain values sit directly under CommonNode, while per-cell values
 * sit under a LayoutConfigInfo_row-col child of it, and every setter saves the whole document at
 * once. Typed helpers store JSON in these values for the grid size, indicator id sets and lists of
 * securities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Weldalio.Util;
using System.IO;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public class MultiStockConfig:MultiScreen.IMSConfig
    {
        private string _configPath;
        /// <summary>
        /// Null until ConfigDirectoryName is set; the get and set methods dereference it, and their
        /// catch blocks turn the resulting exception into a log entry.
        /// </summary>
        private XmlDocument _xmlDoc;//配置文档
        private string _configDirectoryName;

        public string ConfigPath
        {
            get
            {
                return _configPath;
            }
            set
            {
                // Only changes where later saves go; no document is loaded, so _xmlDoc still holds
                // whatever ConfigDirectoryName loaded.
                _configPath = value;
            }
        }

        public string ConfigDirectoryName
        {
            get { return _configDirectoryName; }
            set
            {
                _configDirectoryName = value;
                var curUserName = Helpers.GetCurUserName();
                // For directory name "A" the file ends up at
                // users\<user>\MultiScreen\A\MultiStockConfig.xml under the application base
                // directory.
                var directoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{curUserName}\\MultiScreen\\{_configDirectoryName}");
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                _configPath = Path.Combine(directoryPath, "MultiStockConfig.xml");
                if (!File.Exists(_configPath))
                {
                    InitSettingsConfig();
                }
                else
                {
                    LoadDocument();
                }
            }
        }

        /// <summary>
        /// 允许外部初始化一些外部所需要的结点值
        /// </summary>
        public Action InitSomeNodesValueHandle;
        // 走势默认两个指标
        private HashSet<string> _defaultTrendKeys = new HashSet<string>() { IndicatorIds.TrendVolumeIndicatorId};
        // K线默认两个指标
        private HashSet<string> _defaultCandleKeys = new HashSet<string>() { IndicatorIds.CandleMaIndicatorId, IndicatorIds.CandleVolumeIndicatorId };

        /// <summary>
        /// 设置结点的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="SetValue"></param>
        public void SetValue(string key, string SetValue)
        {
            try
            {
                // CommonNode is recreated if a loaded file lacks it.
                XmlNode noderoot = this._xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                //创建CommonNode
                if (noderoot == null)
                {
                    noderoot = this._xmlDoc.CreateElement("CommonNode");
                    this._xmlDoc.DocumentElement.AppendChild(noderoot);
                }
                //create node
                XmlNode node = noderoot.SelectSingleNode(key);
                if (node == null)
                {
                    XmlElement element = this._xmlDoc.CreateElement(key);
                    element.InnerText = SetValue;
                    noderoot.AppendChild(element);
                }
                else
                {
                    node.InnerText = SetValue;
                }
                // Each call rewrites the whole file.
                this._xmlDoc.Save(this._configPath);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 设置结点的值 - 每个布局的Chart配置控件的设置信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="SetValue"></param>
        public void SetLayoutConfigValue(int row , int col ,string key, string SetValue)
        {
            try
            {
                XmlNode noderoot = this._xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                //创建CommonNode
                if (noderoot == null)
                {
                    noderoot = this._xmlDoc.CreateElement("CommonNode");
                    this._xmlDoc.DocumentElement.AppendChild(noderoot);
                }

                // The cell node name joins row and column, e.g. row 1 and column 2 give
                // LayoutConfigInfo_1-2; the node is created on first write.
                XmlNode LayoutConfigInfoNode = noderoot.SelectSingleNode("LayoutConfigInfo" + "_"+ row+"-"+col);
                if (LayoutConfigInfoNode == null)
                {
                    LayoutConfigInfoNode = this._xmlDoc.CreateElement("LayoutConfigInfo" + "_"+ row + "-" + col);
                    noderoot.AppendChild(LayoutConfigInfoNode);
                }

                //create node
                XmlNode node = LayoutConfigInfoNode.SelectSingleNode(key);
                if (node == null)
                {
                    node = this._xmlDoc.CreateElement(key);
                    node.InnerText = SetValue;
                    LayoutConfigInfoNode.AppendChild(node);
                }
                else
                {
                    node.InnerText = SetValue;
                }
                this._xmlDoc.Save(this._configPath);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 获取布局的行列信息
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>

        public void GetLayoutInfo (out int rowCount, out int colCount)
        {
            // get 失败时，给一个默认值
            string arrayJson = GetValue("Layout", JsonParser.Instanse.Serialize(new[] { 2, 2 }));
            int[] tmp = JsonParser.Instanse.DeserializeToStr<int[]>(arrayJson);
            // Each axis below 1 becomes 2, e.g. a stored [0,3] gives 2 rows and 3 columns; a
            // missing entry uses the serialized default [2,2], and an array of any other length
            // gives 2 by 2.
            if (tmp != null && tmp.Length == 2)
            {
                rowCount = tmp[0] < 1 ? 2 : tmp[0];
                colCount = tmp[1] < 1 ? 2 : tmp[1];
            }
            else
            {
                rowCount = 2;
                colCount = 2;
            }
        }


        /// <summary>
        /// 取得结点的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetValue(string key,string defaultValue="")
        {
            try
            {
                string value = string.Empty;
                XmlNode noderoot = this._xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (noderoot == null)
                {
                    // A missing CommonNode returns an empty string without looking at
                    // defaultValue.
                    return value;
                }
                XmlNode node = noderoot.SelectSingleNode(key);
                if (node == null)
                {
                    // An empty defaultValue, the parameter's default, makes a missing key return
                    // null, so callers can tell an absent key from a stored empty value.
                    return defaultValue == "" ? null : defaultValue;
                }
                else
                {
                    return node.InnerText;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                // Any exception also yields null, whatever defaultValue is.
                return null;
            }
        }

        /// <summary>
        /// 取得Layout中每个Cell的Chart控件配置信息的结点的值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetLayoutConfigValue(int row ,int col , string key)
        {
            try
            {
                string value = string.Empty;
                XmlNode noderoot = this._xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (noderoot == null)
                {
                    return null;
                }
                // A missing CommonNode, cell node or key all return null; this method takes no
                // default.
                XmlNode LayoutConfigInfoNode = noderoot.SelectSingleNode("LayoutConfigInfo" + "_"+ row + "-" + col);
                if (LayoutConfigInfoNode == null)
                {
                    return null;
                }

                XmlNode node = LayoutConfigInfoNode.SelectSingleNode(key);
                if (node == null)
                {
                    return null;
                }
                else
                {
                    return node.InnerText;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                return null;
            }
        }


        /// <summary>
        /// 获取指标级Keys
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public HashSet<string> GetShowIndicatorKeys(string key)
        {
            HashSet<string> result;
            var json = this.GetValue(key);
            // A stored set goes through IndicatorConfig.GetReplaceIndicatorSet, with the candle
            // flag true only for the key CandleShowIndicatorKeys; stored JSON that fails to
            // deserialize gives a new empty set instead of the defaults.
            if (json is not null)
            {
                result = JsonParser.Instanse.DeserializeToStr<HashSet<string>>(json);
                if (result is null)
                {
                    result = new HashSet<string>();
                }
                else
                {
                    return IndicatorConfig.GetReplaceIndicatorSet(result, key.Equals("CandleShowIndicatorKeys"));
                }
            }
            else
            {
                if (key == "CandleShowIndicatorKeys")
                {
                    // An absent key falls back to the defaults, and any key other than
                    // CandleShowIndicatorKeys gets the trend set. The field instance itself is
                    // returned, so a caller that changes it also changes the default for later
                    // calls.
                    result = _defaultCandleKeys;
                }
                else
                {
                    result = _defaultTrendKeys;
                }
            }

            return result;
        }

        public bool GetCandleIndicatorIds(ref HashSet<string> indicatorIds)
        {
            var json = this.GetValue("CandleIndicatorKeys");
            // Returns true whenever the key exists, even if its JSON is empty or unparsable;
            // indicatorIds is replaced only for a non-empty set and otherwise keeps the caller's
            // value.
            if(json is not null)
            {
                var key = JsonParser.Instanse.DeserializeToStr <HashSet<string>>(json);
                if (key is not null && key.Any())
                {
                    indicatorIds = IndicatorConfig.GetReplaceIndicatorSet(key, true);
                }
                return true;
            }
            return false;
        }


        public void SaveSecurities(string xmlKey, List<Security> securityLists)
        {
            try
            {
                // A null list leaves the stored value as it was, while an empty list is still
                // written.
                if (securityLists == null)
                {
                    return;
                }
                List<SecurityJson> resultSecurityJsonLists = new List<SecurityJson>();
                foreach (var security in securityLists)
                {
                    // A null entry becomes a SecurityJson with null Market and Code, so list
                    // positions are kept.
                    SecurityJson tmpSecurityJson = new SecurityJson
                    {
                        Market = security?.Market.ToString(), // 使用安全导航运算符避免NullReferenceException
                        Code = security?.Code.ToString()
                    };
                    resultSecurityJsonLists.Add(tmpSecurityJson);
                }

                string json = JsonParser.Instanse.Serialize(resultSecurityJsonLists);

                SetValue(xmlKey, json);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                // Unlike the other methods here, failures are logged and then rethrown to the
                // caller.
                throw ex; // 抛出原始异常
            }
        }

        public List<Security> GetSecurities(string xmlKey )
        {
            try
            {
                List<Security> resultSecurityLists = new List<Security>();
                string value = GetValue(xmlKey);
                // A missing key, an empty value, unparsable JSON or any exception all yield an
                // empty list, never null.
                if (string.IsNullOrEmpty(value))
                {
                    return new List<Security>();
                }
                List<SecurityJson> resultSecurityJsonLists = JsonParser.Instanse.DeserializeToStr<List<SecurityJson>>(value);
                if (resultSecurityJsonLists == null)
                {
                    return new List<Security>();
                }
                if (resultSecurityJsonLists is not null && resultSecurityJsonLists.Any())
                {
                    foreach (var securityJson in resultSecurityJsonLists)
                    {
                        // Each entry is rebuilt from its stored market and code strings; a null
                        // entry passes null for both.
                        var security = new Security(securityJson?.Market, securityJson?.Code);
                        resultSecurityLists.Add(security);
                    }
                }

                return resultSecurityLists;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                // 返回空列表
                return new List<Security>();
            }
        }

        /// <summary>
        /// 装入文档
        /// </summary>
        private void LoadDocument()
        {
            try
            {
                _xmlDoc = new XmlDocument();
                _xmlDoc.Load(this._configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MultiStockConfigManage.LoadDocument", "");
                // A file that fails to parse is deleted and replaced by a fresh skeleton, so its
                // saved values are lost.
                InitSettingsConfig();
            }
        }

        /// <summary>
        /// Writes the minimal document, an XML declaration, a MultiScreenWindow root and an empty
        /// CommonNode, and saves it before reloading it from disk.
        /// </summary>
        private void InitSettingsConfig()
        {
            if (File.Exists(this._configPath))
            {
                File.Delete(this._configPath);
            }
            _xmlDoc = new XmlDocument();
            XmlDeclaration noderoot = _xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            _xmlDoc.AppendChild(noderoot);
            XmlElement nodeRoot = _xmlDoc.CreateElement("MultiScreenWindow");
            _xmlDoc.AppendChild(nodeRoot);
            XmlElement nodeCommonNode = _xmlDoc.CreateElement("CommonNode");
            _xmlDoc.DocumentElement.AppendChild(nodeCommonNode);
            _xmlDoc.Save(_configPath);
            _xmlDoc.Load(this._configPath);
            // This runs only when a fresh file is created, so the handler must be assigned before
            // ConfigDirectoryName is set; it can write starting values through SetValue because
            // _xmlDoc is ready by now.
            InitSomeNodesValueHandle?.Invoke();

        }
    }
}
