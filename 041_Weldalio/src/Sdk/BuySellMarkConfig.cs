/*
 * Stores one boolean flag per account in an XML file under the application's users folder, through
 * a single lazily created instance. The constructor loads that file, or writes a new one holding
 * only the root element if it is absent. Any exception while loading, reading or writing is logged
 * and followed by InitConfig, which replaces the file with an empty one and drops every stored
 * flag. GetGuideShowed and SetGuideShowed both locate the account's element through
 * FindAccountNode, and each set saves the whole document to disk straight away.
 */
using Weldalio.Util;
using System;
using System.IO;
using System.Xml;

namespace Weldalio.Sdk
{
    public class BuySellMarkConfig
    {
        public const string ROOT = "BuySellMarkConfig";
        public const string GUIDESWITCH = "GuideSwitch";
        public const string CANDLEMARK = "CandleMark";

        private const string ACCOUNTATTR = "account";

        /// <summary>
        /// Lock object for the double-checked creation in Instance, so threads racing on first
        /// access still build only one instance.
        /// </summary>
        private static object _objLock = new object();

        private static BuySellMarkConfig _instance;
        public static BuySellMarkConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new BuySellMarkConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        private XmlDocument _xmlDocument;
        private string _configPath;

        private BuySellMarkConfig()
        {
            try
            {
                // The path is relative to the application base directory, not the working
                // directory.
                _configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\BuySellMarkConfig.xml");
                if (!File.Exists(_configPath))
                {
                    InitConfig();
                }
                else
                {
                    _xmlDocument = new XmlDocument();
                    _xmlDocument.Load(_configPath);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "BuySellMarkConfig.Constructor", ex.ToString());
                // A file that exists but fails to load is replaced by an empty one rather than
                // left unreadable.
                InitConfig();
            }
        }

        /// <summary>
        /// Deletes any existing file, builds a document with an XML declaration and an empty root,
        /// saves it, then loads it back so _xmlDocument matches what is on disk.
        /// </summary>
        private void InitConfig()
        {
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }
            _xmlDocument = new XmlDocument();
            var prologue = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            _xmlDocument.AppendChild(prologue);

            var rootNode = _xmlDocument.CreateElement(ROOT);
            _xmlDocument.AppendChild(rootNode);

            _xmlDocument.Save(_configPath);
            _xmlDocument.Load(_configPath);
        }

        public bool GetGuideShowed(string account)
        {
            try
            {
                // A missing element gives null here, and TryParse then fails, so an account that
                // has never been set reads as false.
                var guideNode = FindAccountNode(GUIDESWITCH, account)?.InnerText;
                if (bool.TryParse(guideNode, out bool showed))
                {
                    return showed;
                }
                return false;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "BuySellMarkConfig.GetGuideSwitch", ex.ToString());
                // A read failure also resets the file, so all accounts' flags are lost.
                InitConfig();
                return false;
            }
        }

        public void SetGuideShowed(string account, bool value)
        {
            try
            {
                var node = FindAccountNode(GUIDESWITCH, account);
                if (node == null)
                {
                    node = _xmlDocument.CreateElement(GUIDESWITCH);
                    (node as XmlElement).SetAttribute(ACCOUNTATTR, account);
                    _xmlDocument.DocumentElement.AppendChild(node);
                }
                // bool.ToString writes "True" or "False", which bool.TryParse in GetGuideShowed
                // reads back.
                node.InnerText = value.ToString();
                _xmlDocument.Save(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "BuySellMarkConfig.SetGuideSwitch", ex.ToString());
                InitConfig();
            }
        }

        private XmlNode FindAccountNode(string key, string account)
        {
            // SelectNodes with a bare name matches only direct children of the root with that
            // element name.
            var nodes = _xmlDocument.DocumentElement.SelectNodes(key);
            XmlNode node = null;
            foreach (XmlNode xmlNode in nodes)
            {
                var accountTemp = xmlNode.Attributes[ACCOUNTATTR]?.Value;
                // The first element whose account attribute equals the argument wins; elements
                // with a missing or empty attribute are never returned.
                if (!string.IsNullOrEmpty(accountTemp) && accountTemp == account)
                {
                    node = xmlNode;
                    break;
                }
            }
            return node;
        }
    }
}
