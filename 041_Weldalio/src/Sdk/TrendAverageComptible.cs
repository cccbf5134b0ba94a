/*
 * Keeps a small XML file of per-section flags for one named multi-screen archive of the current
 * user. ConfigDirectoryName must be set first: it builds the file path, creates the folder and
 * loads the file or writes a default one. GetConfig reads a node's value attribute by path under
 * the root. SaveConfig sets that attribute to "true" and writes the whole document back. Both take
 * the same lock and log errors instead of throwing.
 */
using Weldalio.Util;
using System;
using System.IO;
using System.Xml;

namespace Weldalio.Sdk
{

    /// <summary>
    /// 面盘公式接口配置类。
    /// </summary>
    public class TrendAverageComptible : MultiScreen.IMSConfig
    {

        /// <summary>
        /// 面盘公式接口文件配置地址。
        /// </summary>
        private string _configFilePath
        {
            get => _trendAveargeFilePath;
            set { _trendAveargeFilePath = value; }
        }

        /// <summary>
        /// 用户_存档名
        /// </summary>
        public string ConfigDirectoryName
        {
            get => _directoryName;
            set
            {
                // Every assignment, even of the same name, rebuilds the path and reloads the
                // document from disk.
                var userName = Helpers.GetCurUserName();
                _directoryName = value;
                // A name such as "Layout1" gives
                // <base>/users/<user>/MultiScreen/Layout1/TrendAverageComptible.xml.
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("users/{0}/MultiScreen/{1}", userName, _directoryName));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                _configFilePath = Path.Combine(dir, "TrendAverageComptible.xml");
                InitilizeConfigDoc();
            }
        }

        /// <summary>
        /// 初始化配置Doc。存在则读取，不存在则创建。
        /// </summary>
        private void InitilizeConfigDoc()
        {
            // A file that exists but fails to load is replaced with the default structure and
            // overwritten on disk. Loading runs outside _sync.
            if (File.Exists(_configFilePath))
            {
                try
                {
                    _xmlDocment.Load(_configFilePath);
                }
                catch
                {
                    CreateDefaultDoc();
                }
            }
            else
            {
                CreateDefaultDoc();
            }
        }

        /// <summary>
        /// 获取配置。
        /// </summary>
        /// <param name="Key">Key</param>
        /// <returns></returns>
        public string GetConfig(string Key)
        {
            try
            {
                // Key is appended to an XPath, so nested nodes are reached with a slash:
                // "MultiPeriod/SHSZ" selects that child under MultiPeriod. A missing node or
                // attribute gives an empty string, and so does any error.
                var itemKey = $"{TrendAverageComptibleKey}/{Key}";
                lock (_sync)
                {
                    var node = _xmlDocment.SelectSingleNode(itemKey);
                    return node?.Attributes?["value"]?.Value ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"TrendAverageComptible.GetConfig Error: {ex.ToString()}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存配置。
        /// </summary>
        /// <param name="Key">Key</param>
        public void SaveConfig(string Key)
        {
            try
            {
                var itemKey = $"{TrendAverageComptibleKey}/{Key}";
                lock (_sync)
                {
                    var node = _xmlDocment.SelectSingleNode(itemKey);
                    // A missing node or attribute changes nothing, but the file is still saved.
                    // This method only ever writes "true" and never clears a flag.
                    if (node != null)
                    {
                        var xmlAttribute = node?.Attributes?["value"];
                        if (xmlAttribute != null)
                        {
                            xmlAttribute.Value = "true";
                        }
                    }

                    // If ConfigDirectoryName was never set, the path is empty, the save fails and
                    // the error is logged.
                    _xmlDocment.Save(_configFilePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"TrendAverageComptible.SaveConfig Error: {ex.ToString()}");
            }

        }

        /// <summary>
        /// 创建默认节点。
        /// </summary>
        /// <param name="Name">Name</param>
        /// <returns>XmlElement</returns>
        private XmlElement CreateDefaultNode(string Name)
        {
            var node = _xmlDocment.CreateElement(Name);
            node.SetAttribute("value", "");
            return node;
        }

        /// <summary>
        /// 创建默认Doc结构。
        /// </summary>
        private void CreateDefaultDoc()
        {
            // Clearing first drops anything left from a failed load before the default tree is
            // built.
            _xmlDocment.RemoveAll();
            var rootNode = _xmlDocment.CreateElement(TrendAverageComptibleKey);
            _xmlDocment.AppendChild(rootNode);
            // Every default node starts with an empty value attribute, so GetConfig returns an
            // empty string until SaveConfig marks it. MultiPeriod gets seven child nodes.
            rootNode.AppendChild(CreateDefaultNode(QuotationPageConfig));
            rootNode.AppendChild(CreateDefaultNode(DiyPage));
            var multiPeriodNode = CreateDefaultNode(MultiPeriod);
            multiPeriodNode.AppendChild(CreateDefaultNode("SHSZ"));
            multiPeriodNode.AppendChild(CreateDefaultNode("INDEX"));
            multiPeriodNode.AppendChild(CreateDefaultNode("Fund"));
            multiPeriodNode.AppendChild(CreateDefaultNode("Global"));
            multiPeriodNode.AppendChild(CreateDefaultNode("Exchange"));
            multiPeriodNode.AppendChild(CreateDefaultNode("GoldSpot"));
            multiPeriodNode.AppendChild(CreateDefaultNode("IndexFuture"));
            rootNode.AppendChild(multiPeriodNode);
            rootNode.AppendChild(CreateDefaultNode(MultiStock));
            _xmlDocment.Save(_configFilePath);
        }

        /// <summary>
        /// _xmlDocment
        /// </summary>
        private XmlDocument _xmlDocment = new XmlDocument();

        /// <summary>
        /// _sync
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// TrendAverage配置文件所在路径
        /// </summary>
        private string _trendAveargeFilePath = string.Empty;

        private string _directoryName = string.Empty;

        /// <summary>
        /// The root element name, which is also the first step of every lookup path.
        /// </summary>
        public readonly string TrendAverageComptibleKey = "TrendAverageComptible";

        public readonly string QuotationPageConfig = "QuotationPage";

        public readonly string DiyPage = "DiyPage";

        public readonly string MultiPeriod = "MultiPeriod";

        public readonly string MultiStock = "MultiStock";
    }
}
