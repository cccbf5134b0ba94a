/*
 * Holds the settings for one bar entry (screen style, securities, request mode, blocks, query
 * text, index security and board type) and can load a named security list from a local XML file.
 * Most reference fields start as empty arrays or the Bad sentinels rather than null.
 * NotifyBaseArgs carries one of these records with a header string in an event, and BarItem pairs
 * one with a display name and a checked flag.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    using Weldalio.Core;
    using Weldalio.Sdk;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Weldalio.Core.Protocols;

    public class BarInformation
    {
        public FullScreenStyle ScreenStyle;
        public List<Security> ParamsList { get; set; }

        public RequestMode requestmode;
        public static readonly string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Reads modules/Tools/LocalSecuritiesConfig.xml under the application base directory. It
        /// returns the market and code of every Security element below each Index whose name
        /// attribute equals name, and a null name is compared as an empty string. Several matching
        /// Index nodes add their securities in document order, with duplicates kept. Any exception,
        /// including a Security node without market or code, is logged and the securities read so
        /// far are returned, so a missing file yields an empty list.
        /// </summary>
        public static List<Security> FromXmlLoadSecurities(string name)
        {
            var listSecu = new List<Security>();
            XmlDocument idvDoc = new XmlDocument();
            try
            {
                idvDoc.Load(Path.Combine(xmlFilePath, "modules", "Tools", "LocalSecuritiesConfig.xml"));
                XmlNodeList indexList = idvDoc.SelectNodes("//Index");
                foreach (XmlNode indexNode in indexList)
                {
                    if (!string.Equals(indexNode.Attributes?["name"]?.Value, name ?? string.Empty))
                    {
                        continue;
                    }
                    XmlNodeList theList = indexNode.SelectNodes(".//Security");
                    foreach (XmlNode securityNode in theList)
                    {
                        var market = securityNode.Attributes["market"].Value.ToString();
                        var code = securityNode.Attributes["code"].Value.ToString();
                        listSecu.Add(new Security(market, code));
                    }
                }
            }
            catch (Exception)
            {
                Logger.Error("加载LocalSecuritiesConfig.xml出问题了", true);
            }
            return listSecu;
        }

        public DataAnalysis[] dataAnalysis = new DataAnalysis[0];
        public Block block_id = Block.BadBlock;
        public Block[] block_list = new Block[] { };
        public string Query = string.Empty;
        public Security indexcode = Security.BadSecurity;

        public board_type board_Type;
    }

    public class NotifyBaseArgs : EventArgs
    {
        public string header = string.Empty;
        public BarInformation info = new BarInformation();
    }

    public class BarItem
    {
        public string Name { get; set; } = string.Empty;
        public bool Checked { get; set; }
        public BarInformation Info { get; set; } = new BarInformation();
    }
}
