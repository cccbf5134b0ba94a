/*
 * Holds the web addresses for the level-two subscription, the user agreement and the privacy
 * policy. Instance loads them lazily from ProductRes/web_url_config.xml on first use and keeps the
 * result for the rest of the process. If the file is missing or cannot be parsed, a built-in set
 * of addresses is used instead.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Weldalio.Core.Protocols;
using Weldalio.Core;

namespace Product.B2B.GaltaLia
{
    [XmlRoot("WebConfig")]
    public class WebUrlConfig
    {
        private static WebUrlConfig _instance;

        [XmlElement("SubscribeLevelTwo")]
        public string SubscribeLevelTwo { get; set; }

        [XmlElement("Agreement")]
        public string Agreement { get; set; }

        [XmlElement("Policy")]
        public string Policy { get; set; }

        public static WebUrlConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    // A null result covers both a missing file and a failed read; later calls
                    // reuse _instance and never reread the file.
                    WebUrlConfig instance = ReadWebUrlConfig();
                    if (instance == null)
                    {
                        _instance = new WebUrlConfig();
                        _instance.SubscribeLevelTwo = "http://203.0.113.10:8066/hqSubscribe/#/active";
                        // Agreement and Policy are prefixes: the login box appends a file name
                        // such as Customer_Agreement_zh.pdf, so they end with a slash.
                        _instance.Agreement = "http://203.0.113.20:8066/pdfs/policy/";
                        _instance.Policy = "http://203.0.113.20:8066/pdfs/policy/";
                    }
                    else
                    {
                        _instance = instance;
                    }
                }
                return _instance;
            }
        }

        private static WebUrlConfig ReadWebUrlConfig()
        {
            string file = Utility.Instance.GetPath(@"ProductRes/web_url_config.xml");
            if (!File.Exists(file)) return null;
            try
            {
                // An element missing from an otherwise valid file leaves its property null; the
                // built-in addresses apply only when the whole read fails.
                var xmlString = File.ReadAllText(file);
                XmlSerializer serializer = WeldalioXmlHelper.CreateXmlSerializer(typeof(WebUrlConfig));
                using (var sreader = new StringReader(xmlString))
                {
                    return (WebUrlConfig)serializer.Deserialize(sreader);
                }
            }
            catch (Exception exp)
            {
                Logger.Error("网页配置URL读取失败：" + exp.ToString(), true);
                return null;
            }
        }
    }
}
