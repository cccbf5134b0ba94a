/*
 * Keeps quote-replay settings as JSON strings inside a per-user XML file. Setting
 * ConfigDirectoryName picks the file path, creates the folder, and then either loads the file or
 * writes a new skeleton; until then xmlDoc is null. SetValue and GetValue keep each key as a child
 * element of CommonNode. The ConfigArgs methods serialize QuoteReplayJson through them and copy
 * two of its flags into read-only properties.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The whole object is serialized into one XML element's text, and its field names become the
    /// JSON keys.
    /// </summary>
    public class QuoteReplayJson
    {
        public HashSet<double> TimeReplayCustomRateSet;
        public HashSet<double> TickReplayCustomRateSet;
        public string ForwardRate;
        public string BackwardRate;
        public bool WaterMark; //逐笔回放是否开启水印
        public bool JumpClosedTime; //定时回放是否开启闭市时段跳过
    }

    public class QuoteReplayConfig : Sdk.MultiScreen.IMSConfig
    {
        private string _configPath;
        private string _configDirectoryName = string.Empty;
        public string ConfigDirectoryName
        {
            set
            {
                _configDirectoryName = value;

                var curUserName = Helpers.GetCurUserName();
                string configDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\" + curUserName + @"\MultiScreen\" + _configDirectoryName);
                if (!Directory.Exists(configDir))
                {
                    Directory.CreateDirectory(configDir);
                }

                _configPath = Path.Combine(configDir, "QuoteReplayConfig.xml");
                // A missing file gets a new skeleton. An existing one is loaded, and LoadDocument
                // itself falls back to a skeleton if parsing fails.
                if (!File.Exists(_configPath))
                {
                    InitSettingsConfig();
                }
                else
                {
                    LoadDocument();
                }
            }
            get
            {
                return _configDirectoryName;
            }
        }
        private XmlDocument xmlDoc;

        /// <summary>
        /// Both flags default to false and change only when config args are saved successfully or
        /// read back.
        /// </summary>
        public bool IsJumpClosedTime { get; private set; } //是否开启闭市跳过
        public bool IsOpenReplayingWaterMark { get; private set; } //是否开启逐笔回放水印 

        public QuoteReplayConfig()
        {

        }

        /// <summary>
        /// Creates CommonNode and then the key element when either is missing, and saves the whole
        /// document on every call. With no document loaded, every step is skipped through the null
        /// checks and true is still returned. A key that is not a valid XML name makes
        /// CreateElement throw, and the call returns false.
        /// </summary>
        public bool SetValue(String key, String SetValue)
        {
            try
            {
                var commondNode = xmlDoc?.DocumentElement?.SelectSingleNode("CommonNode");
                if (commondNode == null)
                {
                    commondNode = xmlDoc?.CreateElement("CommonNode");
                    if (commondNode != null)
                    {
                        xmlDoc?.DocumentElement?.AppendChild(commondNode);
                    }
                }

                var keyNode = commondNode?.SelectSingleNode(key);
                if (keyNode == null)
                {
                    var newKeyNode = xmlDoc?.CreateElement(key);
                    if (newKeyNode != null)
                    {
                        newKeyNode.InnerText = SetValue;
                        commondNode?.AppendChild(newKeyNode);
                    }
                }
                else
                {
                    keyNode.InnerText = SetValue;
                }

                if (_configPath != null) xmlDoc?.Save(_configPath);
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "QuotationPageConfig.SetValue", "");
                return false;
            }
        }

        /// <summary>
        /// Returns "" when CommonNode is missing, including when no document is loaded,
        /// defaultValue when only the key is missing, and null after an exception.
        /// </summary>
        public String GetValue(string key, string defaultValue = "")
        {
            try
            {
                var value = string.Empty;
                var commondNode = xmlDoc?.DocumentElement?.SelectSingleNode("CommonNode");
                if (commondNode == null)
                    return value;

                var keyNode = commondNode.SelectSingleNode(key);
                if (keyNode == null)
                    return defaultValue;

                value = keyNode.InnerText;
                return value;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "QuotationPageConfig.GetValue", "");
            }

            return null;
        }
        public void SaveQuoteReplayConfigArgs(string xmlKey, QuoteReplayJson args)
        {
            try
            {
                if (args == null) return;

                // The flags are updated only when the write reported success.
                var str = JsonParser.Instanse.Serialize(args);
                if (!SetValue(xmlKey, str)) return;

                this.IsJumpClosedTime = args.JumpClosedTime;
                this.IsOpenReplayingWaterMark = args.WaterMark;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "QuotationPageConfig.SaveQuotationPageArgs", "");
            }
        }

        public QuoteReplayJson GetQuoteReplayConfigArgs(string xmlKey)
        {
            try
            {
                var str = GetValue(xmlKey, "");
                // A missing or empty value returns null and leaves the flags as they were.
                if (string.IsNullOrEmpty(str)) return null;

                var args = Weldalio.Util.JsonParser.Instanse.DeserializeToStr<QuoteReplayJson>(str);
                if (args == null)
                    return null;

                this.IsJumpClosedTime = args.JumpClosedTime;
                this.IsOpenReplayingWaterMark = args.WaterMark;
                return args;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "QuoteReplayConfig.GetQuoteReplayConfigArgs", "");
            }

            return null;
        }

        /// <summary>
        /// Deletes any existing file, then builds the declaration, a MultiScreenWindow root and an
        /// empty CommonNode. It saves and reloads, so xmlDoc matches what is on disk.
        /// </summary>
        private void InitSettingsConfig()
        {
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }

            xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmldecl);
            XmlElement root = xmlDoc.CreateElement("MultiScreenWindow");
            xmlDoc.AppendChild(root);

            XmlElement CommonNode = xmlDoc.CreateElement("CommonNode");
            xmlDoc?.DocumentElement?.AppendChild(CommonNode);
            if (_configPath != null)
            {
                xmlDoc?.Save(_configPath);
                xmlDoc?.Load(_configPath);
            }
        }

        private void LoadDocument()
        {
            try
            {
                xmlDoc = new XmlDocument();
                if (_configPath != null) xmlDoc.Load(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "QuoteReplayConfig.LoadDocument", "");

                // A file that cannot be loaded is replaced by a new skeleton, and its stored
                // settings are lost.
                InitSettingsConfig();
            }
        }
    }
}
