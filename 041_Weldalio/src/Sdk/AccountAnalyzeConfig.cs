/*
 * Keeps a small XML settings file under the application's users folder, held by a single lazily
 * created instance. The constructor loads the file if it exists; otherwise InitConfig writes a
 * default document with four child elements under the AccountAnalyzeConfig root and reloads it.
 * GetValue and SetValue read and write the inner text of a direct child of the root, chosen by the
 * key. Any exception in either is logged and handed to InitConfig, and SetValue saves after every
 * change, so the file on disk follows the in-memory document.
 */
using Weldalio.Util;
using System;
using System.IO;
using System.Xml;

namespace Weldalio.Sdk
{
    public class AccountAnalyzeConfig
    {        
        public const string ROOT = "AccountAnalyzeConfig";
        public const string LUAVERSION = "LuaVersion";
        public const string AGREEMENT = "Agreement";
        public const string SHOWREDPOINT = "SHOWREDPOINT";
        public const string MAXREQUESTCOUNT = "MAXREQUESTCOUNT";

        static AccountAnalyzeConfig _instance;
        /// <summary>
        /// Double-checked locking on _objLock, so concurrent first callers build only one instance
        /// and later reads skip the lock.
        /// </summary>
        public static AccountAnalyzeConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        XmlDocument _xmlDocument = null;
        private string _configPath;
        private AccountAnalyzeConfig()
        {
            _xmlDocument = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            _xmlDocument.XmlResolver = null;
            _configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\AccountAnalyzeConfig.xml");
            // A missing file is the only case that writes defaults at startup; an existing file is
            // loaded as it is.
            if (!File.Exists(_configPath))
            {
                InitConfig();
            }
            else
            {
                _xmlDocument.Load(_configPath);
            }
        }

        /// <summary>
        /// Builds the default document in memory, saves it and reloads it.
        /// </summary>
        private void InitConfig()
        {
            // InitConfig is also reached from the error paths of GetValue and SetValue, where the
            // file already exists, so the old file is removed before defaults are written.
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }

            //＜?xml version="1.0" encoding="utf-8" ?＞
            XmlDeclaration xmldecl;
            xmldecl = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            _xmlDocument.AppendChild(xmldecl);
            //创建根节点 AccountAnalyzeConfig
            XmlElement root = _xmlDocument.CreateElement(ROOT);
            _xmlDocument.AppendChild(root);
            //创建节点 LuaVersion
            XmlElement version = _xmlDocument.CreateElement(LUAVERSION);
            // Defaults are stored as text, so a caller of GetValue on a fresh file gets "-1",
            // "false", "true" or "300" and must parse the value itself.
            version.InnerText = "-1";
            root.AppendChild(version);
            //创建节点 AGREEMENT
            XmlElement aggrement = _xmlDocument.CreateElement(AGREEMENT);
            aggrement.InnerText = "false";
            root.AppendChild(aggrement);
            //创建节点 SHOWREDPOINT
            XmlElement showredpoint = _xmlDocument.CreateElement(SHOWREDPOINT);
            showredpoint.InnerText = "true";
            root.AppendChild(showredpoint);

            XmlElement maxRequestCount = _xmlDocument.CreateElement(MAXREQUESTCOUNT);
            maxRequestCount.InnerText = "300";
            root.AppendChild(maxRequestCount);

            // Saving and then loading makes the in-memory document match exactly what was written
            // to disk.
            _xmlDocument.Save(_configPath);
            _xmlDocument.Load(_configPath);
        }

        public string GetValue(string key)
        {
            try
            {
                // The key is used as an XPath relative to the root, so a constant such as
                // AGREEMENT selects that child; an unknown key yields null rather than an
                // exception.
                XmlNode node = _xmlDocument.DocumentElement.SelectSingleNode(key);
                if (node != null)
                {
                    return node.InnerText;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                InitConfig();
                return null;
            }
        }

        public void SetValue(string key, string version)
        {
            try
            {
                // An unknown key makes SelectSingleNode return null, so the assignment throws;
                // that exception is caught, logged and followed by InitConfig instead of adding a
                // new element.
                _xmlDocument.DocumentElement.SelectSingleNode(key).InnerText = version;
                _xmlDocument.Save(_configPath);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                InitConfig();
            }
        }

        /// <summary>
        /// Shared by Instance; a static field initializer, so it exists before any static member is
        /// used.
        /// </summary>
        static object _objLock = new object();
    }
}
