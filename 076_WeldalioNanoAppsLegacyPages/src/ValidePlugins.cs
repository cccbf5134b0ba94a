/*
 * XML-serializable lists of plugin IDs sorted into four categories. Each list starts empty, and
 * the explicit XmlArray names keep the file's element names fixed even if a property is renamed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Weldalio.NanoApps.LegacyPages
{
    public class ValidePlugins
    {
        [XmlArray("GeGuBaoJiaPlugins")]
        public List<string> GeGuBaoJiaPlugins { get; set; } = new List<string>();
        [XmlArray("MarketIndexDataPlugins")]
        public List<string> MarketIndexDataPlugins { get; set; } = new List<string>();
        [XmlArray("GeGuRentetiaXiBoxPlugins")]
        public List<string> GeGuRentetiaXiBoxPlugins { get; set; } = new List<string>();
        [XmlArray("TongYongGongJuBoxPlugins")]
        public List<string> TongYongGongJuBoxPlugins { get; set; } = new List<string>();
    }
}
