/*
 * Keeps per-account settings for an overlay indicator in users/<account>/OverIndicator.xml under
 * the application folder, and defines the XML shapes used to store overlaid securities.
 * OverIndicatorConfig is a singleton: its constructor loads the file, or creates a fresh one if
 * the file is missing or unreadable, then copies two flags from the OverIndicatorInfo/Trend node
 * into properties. UpdateXmlDocument writes those properties back into that node and saves the
 * file, under a lock. The remaining classes are serializable data holders whose times are kept as
 * yyyyMMddHHmmss strings and parsed back through AutomaticOverlapDetail's helpers.
 */
using CefSharp;
using CefSharp.Wpf;
using Google.Protobuf;
using Weldalio.Api.Quotes;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;
using Weldalio.LayoutManager;
using Weldalio.MarketData;
using Weldalio.Util;
using Microsoft.Win32;
using Syleren.Identity.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Sdk;

public sealed class OverIndicatorConfig : ITrendOverIndicator
{

    private OverIndicatorConfig()
    {
        // The document must be loaded before the flags are read, because GetXmlOverIndicatorInfo
        // queries _xmlDocument; field initializers have already run at this point, so _xmlDocument
        // is not null.
        LoadOrCreateXmlFile();
        var info = GetXmlOverIndicatorInfo();
        // OverIndicatorVisible carries the stored LineHide attribute, and UpdateXmlDocument writes
        // it back to the same attribute.
        OverIndicatorVisible = info.LineHide;
        OverIndicatorChecked = info.OverIndicatorChecked;
    }

    /// <summary>
    /// Built during type initialization, so the current account token is read for the file path at
    /// that point.
    /// </summary>
    public static OverIndicatorConfig Instance { get; } = new OverIndicatorConfig();

    private XmlDocument _xmlDocument = new XmlDocument();
    private readonly object _xmlLock = new object();
    private readonly string _rootKey = "OverIndicatorInfo";
    private readonly string _trendKey = "Trend";

    public string XmlFilePath
    {
        get
        {
            // The path is recomputed on every access, so loads and saves follow whichever account
            // the current token holds at that moment.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "OverIndicator.xml");
        }
    }


    public bool OverIndicatorVisible { get; set; }
    public bool OverIndicatorChecked { get; set; }

    public void UpdateXmlDocument()
    {
        lock (_xmlLock)
        {
            // Restores the declaration and root element if the document has no children, so the
            // path lookup in XmlUpdate has a root to start from.
            ValidateXmlDocument();

            var overIndicatorInfo = GetXmlOverIndicatorInfo();
            overIndicatorInfo.OverIndicatorChecked = OverIndicatorChecked;
            overIndicatorInfo.LineHide = OverIndicatorVisible;

            var innerXml = overIndicatorInfo.Serialize();
            XmlUpdate(_rootKey, innerXml);

            WeldalioFileHelper.XmlSave(_xmlDocument, XmlFilePath);
        }
    }

    /// <summary>
    /// Only checks that key is not blank; the target node is always OverIndicatorInfo/Trend,
    /// created if missing, and its whole content is replaced by innerXml.
    /// </summary>
    private void XmlUpdate(string key, string innerXml)
    {
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(innerXml))
            return;

        var pathList = new List<string>() { _rootKey, _trendKey };

        var rootNode = GetSingleXmlNode(pathList);
        rootNode.RemoveAll();
        rootNode.InnerXml = innerXml;
    }
    void LoadOrCreateXmlFile()
    {
        try
        {
            if (File.Exists(XmlFilePath))
                _xmlDocument.Load(XmlFilePath);
            else
                CreateNewXmlFile();
        }
        catch (Exception e)
        {
            CreateNewXmlFile();
            Logger.Error($"叠加K线xml配置文件读取失败，新建xml文件成功{Environment.NewLine}{e}", true);
        }
    }

    void CreateNewXmlFile()
    {
        _xmlDocument = new XmlDocument();
        ValidateXmlDocument();
        WeldalioFileHelper.XmlSave(_xmlDocument, XmlFilePath);
    }

    /// <summary>
    /// Walks the path one level at a time and creates any missing element under the previous node.
    /// For example, with {OverIndicatorInfo, Trend}, the first step selects the root and the second
    /// creates Trend under it when no OverIndicatorInfo/Trend exists, then returns that node.
    /// </summary>
    XmlNode GetSingleXmlNode(List<string> pathList)
    {
        XmlNode currentNode = _xmlDocument;

        for (int i = 0; i < pathList.Count; i++)
        {
            var subList = pathList.Take(i + 1).ToList();
            var nodeName = subList.Last();
            var xpath = string.Join("/", subList);
            var node = _xmlDocument.SelectSingleNode(xpath);
            if (node == null)
            {
                node = _xmlDocument.CreateElement(nodeName);
                currentNode.AppendChild(node);
            }
            currentNode = node;
        }

        return currentNode;
    }

    OverIndicatorInfo GetXmlOverIndicatorInfo()
    {
        var overIndicatorInfo = new OverIndicatorInfo();
        var xpath = string.Join("/", new List<string>() { _rootKey, _trendKey });
        var childNode = _xmlDocument.SelectSingleNode(xpath);
        // When there is no Trend node, as with a new file, the defaults are unchecked and LineHide
        // true.
        if (childNode == null)
        {
            overIndicatorInfo.OverIndicatorChecked = false;
            overIndicatorInfo.LineHide = true;
        }
        else
        {
            overIndicatorInfo = childNode.Deserialize<OverIndicatorInfo>();
        }

        return overIndicatorInfo;
    }

    void ValidateXmlDocument()
    {
        // Only an empty document is filled in; a document that already has content is left as it
        // is, even if its root element has another name.
        if (_xmlDocument.HasChildNodes == false)
        {
            var head = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            _xmlDocument.AppendChild(head);
            var newNode = _xmlDocument.CreateElement(_rootKey);
            _xmlDocument.AppendChild(newNode);
        }
    }
    public HashSet<string> GetIndicatorKeys()
    {
        var pkanelLineValue = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "candle_index");
        var keys = new HashSet<string>();
        // RemoveEmptyEntries drops blanks from doubled or trailing commas, and the HashSet merges
        // an entry that appears under both the old and the new name.
        foreach (var line in pkanelLineValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            //同花顺那边发生过名字改变 均线->MA
            var lineName = line == "MA" ? "均线" : line;
            keys.Add(lineName);
        }
        return keys;
    }
}

/// <summary>
/// Each bool is written as an XML attribute on an OverIndicatorInfo element.
/// </summary>
[XmlType(nameof(OverIndicatorInfo))]
public class OverIndicatorInfo
{
    [XmlAttribute(nameof(OverIndicatorChecked))]
    public bool OverIndicatorChecked { get; set; }

    [XmlAttribute(nameof(LineHide))]
    public bool LineHide { get; set; }
}
/// <summary>
/// Security and ActuralOverlapedSecurities are XmlIgnore, so they exist only at runtime; only the
/// saved list and the automatic settings are serialized.
/// </summary>
[XmlType(nameof(OverlapInfo))]
public class OverlapInfo
{
    [XmlIgnore]
    public Security Security { get; set; } = Security.BadSecurity;


    //目前保持证券列表一致(各自的对照证券可能不一样)
    [XmlArray(nameof(OverlapedSecurities))]
    [XmlArrayItem("OverlapSecuritiy")]
    public List<OverlapSecuritiy> OverlapedSecurities { get; set; } = new List<OverlapSecuritiy>();

    [XmlElement(nameof(AutomaticConfig))]
    public AutomaticOverlapDetail AutomaticConfig { get; set; } = new AutomaticOverlapDetail();

    [XmlIgnore]
    public List<OverlapSecuritiy> ActuralOverlapedSecurities { get; set; } = new List<OverlapSecuritiy>();


}
/// <summary>
/// One overlaid security. Only its string, kind, name, visibility, added time and color index are
/// serialized; Security and BrushKey are rebuilt at runtime.
/// </summary>
public class OverlapSecuritiy
{
    [XmlAttribute(nameof(Kind))]
    public OverlapKind Kind { get; set; }

    [XmlAttribute(nameof(SecurityString))]
    public string SecurityString { get; set; }

    private Security _security = Security.BadSecurity;
    [XmlIgnore]
    public Security Security
    {
        get
        {
            // The parsed Security is cached and re-parsed only when its string form no longer
            // matches SecurityString, so assigning a new SecurityString invalidates the cache on
            // the next read.
            if (_security.ToString() != SecurityString)
            {
                _security = Security.FromString(SecurityString);
            }
            return _security;
        }
    }


    [XmlAttribute(nameof(SecurityName))]
    public string SecurityName { get; set; }

    [XmlAttribute(nameof(LineHide))]
    public bool LineHide { get; set; }

    [XmlIgnore]
    public DateTime AddedTime
    {
        get
        {
            // A missing or malformed Added value yields default(DateTime), not an exception.
            if (!AutomaticOverlapDetail.TryConvertToDatetime(Added, out var added))
                return default;

            return added;
        }
        set
        {
            Added = AutomaticOverlapDetail.DatetimeToString(value);
        }
    }

    [XmlAttribute(nameof(Added))]
    public string Added { get; set; }

    [XmlAttribute(nameof(ColorIndex))]
    public int ColorIndex { get; set; }

    [XmlIgnore]
    public string BrushKey { get; set; }

}
/// <summary>
/// Each timestamp is stored as a 14-digit string and exposed through a nullable DateTime property;
/// assigning null stores an empty string.
/// </summary>
[XmlType(nameof(AutomaticOverlapDetail))]
public class AutomaticOverlapDetail
{
    private static readonly string _dateFormate = "yyyyMMddHHmmss";
    [XmlIgnore]
    public DateTime? MarketIndexTime
    {
        get
        {
            // Here default is null because the property is DateTime?, so an unparseable
            // MarketIndex reads back as no time rather than as DateTime.MinValue.
            if (!TryConvertToDatetime(MarketIndex, out var marketIndex))
                return default;

            return marketIndex;
        }
        set
        {
            MarketIndex = value.HasValue ? DatetimeToString(value.Value) : string.Empty;
        }
    }

    [XmlAttribute(nameof(MarketIndex))]
    public string MarketIndex { get; set; }

    [XmlIgnore]
    public DateTime? IndustryIndexTime
    {
        get
        {
            if (!TryConvertToDatetime(IndustryIndex, out var industryIndex))
                return default;

            return industryIndex;
        }
        set
        {
            IndustryIndex = value.HasValue ? DatetimeToString(value.Value) : string.Empty;
        }
    }

    [XmlAttribute(nameof(IndustryIndex))]
    public string IndustryIndex { get; set; }

    [XmlIgnore]
    public DateTime? BHStockConvertibleBondTime
    {
        get
        {
            if (!TryConvertToDatetime(BHStockConvertibleBond, out var industryIndex))
                return default;

            return industryIndex;
        }
        set
        {
            BHStockConvertibleBond = value.HasValue ? DatetimeToString(value.Value) : string.Empty;
        }
    }

    [XmlAttribute(nameof(BHStockConvertibleBond))]
    public string BHStockConvertibleBond { get; set; }

    //与上证综指市场一致(涨跌数是按照排序规则从沪深京市场找出来的)
    [XmlArray(nameof(SameMarketSecurities))]
    [XmlArrayItem("OverlapSecuritiy")]
    public List<OverlapSecuritiy> SameMarketSecurities { get; set; } = new List<OverlapSecuritiy>();

    /// <summary>
    /// Parsing needs an exact match with the format: a time ending 09:30:05 must be written with
    /// the year first and end in 093005, and any other layout fails.
    /// </summary>
    public static bool TryConvertToDatetime(string str, out DateTime dateTime)
    {
        return DateTime.TryParseExact(str, _dateFormate, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTime);
    }

    public static string DatetimeToString(DateTime dateTime)
    {
        return dateTime.ToString(_dateFormate);
    }

    /// <summary>
    /// True only when all three timestamp strings are blank and SameMarketSecurities is null or has
    /// no entries.
    /// </summary>
    public bool IsEmpty()
    {
        return string.IsNullOrWhiteSpace(MarketIndex) && string.IsNullOrWhiteSpace(IndustryIndex) && string.IsNullOrWhiteSpace(BHStockConvertibleBond) && (SameMarketSecurities == null || SameMarketSecurities.Count == 0);
    }
}
