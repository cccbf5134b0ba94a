/*
 * Maps a market settings XML file onto classes for XmlSerializer and turns each market entry into
 * the data model's MarketInfo. Load deserializes the whole file: a Weldalio root with a Version
 * attribute and repeated Market elements. Each Market keeps its attributes as raw strings, and its
 * Name and ShortPrompt children carry one text per language. ToMarketInfo parses those strings
 * into numbers, an enum and a trade-time table, and only when it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Weldalio.Core.DataModel.XmlModel.MarketStruc
{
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
        /// With no wrapper element, the Market elements sit directly under the root, and
        /// XmlSerializer fills the list in file order.
        /// </summary>
        [XmlElement("Market")]
        public List<MarketInfoStruc> MarketInfos
        {
            get => _marketInfos;
            set => _marketInfos = value;
        }

        /// <summary>
        /// Reads the market settings file at the path.
        /// </summary>
        public static WeldalioMarketInfoStruc Load(string path)
        {
            // The stream is disposed when deserialization finishes or throws. A missing file or
            // malformed XML surfaces as an exception from OpenRead or Deserialize.
            using (var stream = File.OpenRead(path))
            {
                return (WeldalioMarketInfoStruc)new XmlSerializer(typeof(WeldalioMarketInfoStruc)).Deserialize(stream);
            }
        }
    }

    [XmlRoot("Market")]
    public class MarketInfoStruc
    {
        /// <summary>
        /// Attribute values are kept as text, so conversion and any failure from it happen in
        /// ToMarketInfo, not while loading.
        /// </summary>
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
        /// Without an XmlElement attribute, the serializer reads the child element named after the
        /// property, here Name, and likewise ShortPrompt below.
        /// </summary>
        public MarketNameStruc Name
        {
            get => _marketName;
            set => _marketName = value;
        }
        public ShortPromptStruc ShortPrompt
        {
            get => _shortPrompt;
            set => _shortPrompt = value;
        }

        /// <summary>
        /// The entry as the data model's market info. An absent old id is 0 (the market has none), absent
        /// texts are empty and an absent trade time is an empty table; TradeTime lists start and stop
        /// times in turn, comma-separated, each as HH:mm:ss.fff.
        /// </summary>
        public MarketInfo ToMarketInfo()
        {
            var times = string.IsNullOrEmpty(TradeTime) ? new string[0] : TradeTime.Split(',');
            var tradeTime = new TradeTimeSpanCollection();
            // An odd trailing value is dropped: "09:30:00.000,11:30:00.000,13:00:00.000" gives one
            // span.
            for (int i = 0; i + 1 < times.Length; i += 2)
            {
                tradeTime.Add(TradeTimeSpan.from_field_string(times[i], times[i + 1]));
            }
            // ShareCountPerUnit, DecimalDigits and DefaultAxisYType have no fallback, so absent or
            // malformed text makes uint.Parse or Enum.Parse throw, and Enum.Parse here is
            // case-sensitive.
            return new MarketInfo
            {
                OldID = string.IsNullOrEmpty(OldId) ? (short)0 : short.Parse(OldId),
                Name = ToMuiString(Name),
                ShortPrompt = ToMuiString(ShortPrompt),
                ShareCountPerUnit = uint.Parse(ShareCountPerUnit),
                DecimalDigits = uint.Parse(DecimalDigits),
                DefaultAxisYType = (AxisYType)System.Enum.Parse(typeof(AxisYType), DefaultAxisYType),
                TradeTime = tradeTime,
            };
        }

        /// <summary>
        /// The null-conditional access covers both a missing child element and a missing language
        /// attribute.
        /// </summary>
        private static MuiString ToMuiString(NameStruc text)
        {
            return new MuiString
            {
                Zh_Cn = text?.ZhCn ?? string.Empty,
                Zh_Tw = text?.ZhTw ?? string.Empty,
                En_Us = text?.EnUs ?? string.Empty,
                Ja_Jp = text?.JaJp ?? string.Empty,
            };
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
    /// Each language text comes from an attribute with a hyphenated code, such as zh-cn, and stays
    /// null when that attribute is absent.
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
