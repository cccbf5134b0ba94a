using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Weldalio.Core.DataModel.XmlModel.MarketStruc
{
    /// <summary>
    /// Root of the market settings file; one Market element per entry in MarketInfos.
    /// </summary>
    [XmlRoot("Weldalio")]
    public class WeldalioMarketInfoStruc
    {
        private List<MarketInfoStruc> _marketInfos;
        private string _version;

        [XmlAttribute("Version")]
        public string Version
        {
            get => _version;
            set => _version = value;
        }

        /// <summary>
        /// Repeated Market elements map straight into this list, with no wrapper element.
        /// </summary>
        [XmlElement("Market")]
        public List<MarketInfoStruc> MarketInfos
        {
            get => _marketInfos;
            set => _marketInfos = value;
        }
    }

    /// <summary>
    /// One market entry; every attribute is kept as raw text and is not parsed as a number or time
    /// here.
    /// </summary>
    [XmlRoot("Market")]
    public class MarketInfoStruc
    {
        private string _id;
        private string _oldId;

        private string _shareCountPerUnit;
        private string _decimalDigits;
        private string _tradeTime;
        private string _defaultAxisYType;
        private MarketNameStruc _marketName;
        private ShortPromptStruc _shortPrompt;


        [XmlAttribute("id")]
        public string Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Holds the market's earlier id as given in the file.
        /// </summary>
        [XmlAttribute("old_id")]
        public string OldId
        {
            get => _oldId;
            set => _oldId = value;
        }
        [XmlAttribute("ShareCountPerUnit")]
        public string ShareCountPerUnit
        {
            get => _shareCountPerUnit;
            set => _shareCountPerUnit = value;
        }
        [XmlAttribute("DecimalDigits")]
        public string DecimalDigits
        {
            get => _decimalDigits;
            set => _decimalDigits = value;
        }

        [XmlAttribute("TradeTime")]
        public string TradeTime
        {
            get => _tradeTime;
            set => _tradeTime = value;
        }
        [XmlAttribute("DefaultAxisYType")]
        public string DefaultAxisYType
        {
            get => _defaultAxisYType;
            set => _defaultAxisYType = value;
        }
        /// <summary>
        /// With no XmlElement attribute this maps to a child element named after the property,
        /// "Name".
        /// </summary>
        public MarketNameStruc Name
        {
            get => _marketName;
            set => _marketName = value;
        }
        /// <summary>
        /// Maps to a child element named "ShortPrompt".
        /// </summary>
        public ShortPromptStruc ShortPrompt
        {
            get => _shortPrompt;
            set => _shortPrompt = value;
        }
    }

    [XmlRoot("Name")]
    public class MarketNameStruc : NameStruc
    {

    }

    [XmlRoot("ShortPrompt")]
    public class ShortPromptStruc:NameStruc
    {

    }

    /// <summary>
    /// Localized text keyed by culture attribute; an attribute missing from the file leaves its
    /// property null.
    /// </summary>
    public class NameStruc
    {
        private string _zh_cn;
        private string _zh_tw;
        private string _en_us;
        private string _ja_jp;
        [XmlAttribute("zh-cn")]
        public string ZhCn
        {
            get => _zh_cn;
            set => _zh_cn = value;
        }
        [XmlAttribute("zh-tw")]
        public string ZhTw
        {
            get => _zh_tw;
            set => _zh_tw = value;
        }
        [XmlAttribute("en-us")]
        public string EnUs
        {
            get => _en_us;
            set => _en_us = value;
        }
        [XmlAttribute("ja-jp")]
        public string JaJp
        {
            get => _ja_jp;
            set => _ja_jp = value;
        }
    }
}
