/*
 * Describes, for XML serialization, which components, tool items and menu items a quote page
 * offers in its trend view and its candle view. QuotePageConfig holds six lists of PageConfig
 * entries, each pairing a target type name with string values.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Xml.Serialization;
using static Weldalio.UI.Controls.WeldalioWindow;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Element and array names are set explicitly, so renaming these C# members leaves the XML
    /// unchanged.
    /// </summary>
    [XmlType(TypeName = "QuotePageConfig")]
    public class QuotePageConfig
    {
        /// <summary>
        /// Lists start empty, so a section missing from the XML reads as an empty list rather than
        /// null.
        /// </summary>
        [XmlArray("TrendComponents")]
        public System.Collections.Generic.List<PageConfig> TrendComponnetTypes { get; set; } = new System.Collections.Generic.List<PageConfig>();

        [XmlArray("CandleComponents")]
        public System.Collections.Generic.List<PageConfig> CandleComponnetTypes { get; set; } = new System.Collections.Generic.List<PageConfig>();


        [XmlArray("TrendToolItems")]
        public System.Collections.Generic.List<PageConfig> TrendToolMenuItemList { get; set; } = new System.Collections.Generic.List<PageConfig>();

        [XmlArray("CandleToolItems")]
        public System.Collections.Generic.List<PageConfig> CandleToolMenuItemList { get; set; } = new System.Collections.Generic.List<PageConfig>();

        [XmlArray("TrendMenuItems")]
        public System.Collections.Generic.List<PageConfig> TrendMenuItemList { get; set; } = new System.Collections.Generic.List<PageConfig>();

        [XmlArray("CandleMenuItems")]
        public System.Collections.Generic.List<PageConfig> CandleMenuItemList { get; set; } = new System.Collections.Generic.List<PageConfig>();
    }
    /// <summary>
    /// Serialized under the type name "Mainfest", which stored XML must keep using.
    /// </summary>
    [XmlType(TypeName = "Mainfest")]
    public class PageConfig
    {
        /// <summary>
        /// Written as an attribute of the entry element rather than a child element.
        /// </summary>
        [XmlAttribute]
        public string TargetType { get; set; }
        [XmlAttribute]
        public System.Collections.Generic.List<string>  Values { get; set; }
    }
}
