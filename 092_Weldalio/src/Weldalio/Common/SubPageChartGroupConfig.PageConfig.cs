/*
 * Defines the XML layout of the page configuration: six named arrays, each holding Manifest
 * entries that pair a target name with a list of value strings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Weldalio.DataVisualization.Interface;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Weldalio.Common
{
    [XmlType(TypeName = "QuotePageConfig")]
    public class QuotePageConfig
    {
        [XmlArray("TrendComponents")]
        public List<PageConfig> TrendComponnetTypes { get; set; } = new List<PageConfig>();

        [XmlArray("CandleComponents")]
        public List<PageConfig> CandleComponnetTypes { get; set; } = new List<PageConfig>();

        [XmlArray("TrendToolItems")]
        public List<PageConfig> TrendToolMenuItemList { get; set; } = new List<PageConfig>();

        [XmlArray("CandleToolItems")]
        public List<PageConfig> CandleToolMenuItemList { get; set; } = new List<PageConfig>();


        [XmlArray("TrendMenuItems")]
        public List<PageConfig> TrendMenuItemList { get; set; } = new List<PageConfig>();

        [XmlArray("CandleMenuItems")]
        public List<PageConfig> CandleMenuItemList { get; set; } = new List<PageConfig>();

    }

    /// <summary>
    /// TargetType is compared with an enum value's ToString(), so it must spell an enum member name
    /// exactly.
    /// </summary>
    [XmlType(TypeName = "Manifest")]
    public class PageConfig
    {
        /// <summary>
        /// Attribute key
        /// </summary>
        [XmlAttribute]
        public string TargetType { get; set; }

        /// <summary>
        /// Holds enum member names as strings; the lookups in SubPageChartGroupConfig parse them
        /// with Enum.Parse, which is case-sensitive here, so each must match a member name exactly.
        /// </summary>
        [XmlAttribute]
        public List<string> Values { get; set; }

    }
}
