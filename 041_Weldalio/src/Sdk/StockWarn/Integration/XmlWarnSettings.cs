/*
 * Stores simple name/value warn settings in an XML file under the current account's folder. The
 * document is loaded or created on first use and then cached. Get returns the value attribute of
 * the matching item, or an empty string. Set only updates an item that already exists and has a
 * value attribute, and writes the whole file on each change. When the file is missing, a default
 * file with three items is created and saved first.
 */
using System;
using System.IO;
using System.Xml;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Integration;

/// <summary>IWarnSettings 的实现:users/&lt;账户&gt;/StockWarn/CloudWarnSetting.xml(根 ExtraWarnSetting,item 的 name/value 属性)。
/// <para>读不到的键返回空串;只改写文件里已有的键。</para></summary>
public sealed class XmlWarnSettings : IWarnSettings
{
    /// <summary>
    /// Cached after the first load and never re-read, so outside edits to the file are not picked
    /// up by this instance.
    /// </summary>
    private XmlDocument? _doc;

    public string? Get(string key)
    {
        XmlDocument? doc = LoadOrCreate();
        XmlNode? node = FindItem(doc, key);
        // A missing item or attribute gives an empty string, so Get does not return null.
        return node?.Attributes?["value"]?.Value ?? string.Empty;
    }

    public void Set(string key, string? value)
    {
        XmlDocument? doc = LoadOrCreate();
        if (doc == null) return;
        XmlNode? node = FindItem(doc, key);
        // An unknown key is ignored. No new item is added and nothing is saved.
        if (node?.Attributes?["value"] != null)
        {
            node.Attributes["value"]!.Value = value;
            doc.Save(SettingsPath());
        }
    }

    private static XmlNode? FindItem(XmlDocument? doc, string key)
    {
        // The root element must be named ExtraWarnSetting. With any other root no item matches.
        XmlNodeList? items = doc?.SelectNodes("/ExtraWarnSetting/item");
        if (items == null) return null;
        foreach (XmlNode item in items)
        {
            // The first item with that name wins if names repeat.
            if (item.Attributes?["name"]?.Value == key) return item;
        }
        return null;
    }

    /// <summary>
    /// The path is rebuilt on every call from the current account, while the document itself stays
    /// cached.
    /// </summary>
    private static string SettingsPath() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
        NewProtocol.CurrentToken.Info.Account!, "StockWarn", "CloudWarnSetting.xml");

    private XmlDocument? LoadOrCreate()
    {
        if (_doc != null) return _doc;
        string path = SettingsPath();
        if (File.Exists(path))
        {
            _doc = new XmlDocument();
            // XmlDocument.Load throws on a malformed file, and the exception propagates to Get or
            // Set.
            _doc.Load(path);
            return _doc;
        }
        return CreateDefault(path);
    }

    /// <summary>文件不存在时建一份带默认值的设置文件。</summary>
    private XmlDocument CreateDefault(string path)
    {
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ExtraWarnSetting");
        doc.AppendChild(root);
        // Defaults: auction silence off, cloud check off, tab index 0.
        AddItem(doc, root, "is_jihejingjia_warn", "false");
        AddItem(doc, root, "isCheckCloud", "false");
        AddItem(doc, root, "ComboTabItemDefaultIndex", "0");
        // The folder chain is created first so that Save does not fail on a missing directory.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        doc.Save(path);
        _doc = doc;
        return doc;
    }

    /// <summary>
    /// Appends one item element with name and value attributes under the root.
    /// </summary>
    private static void AddItem(XmlDocument doc, XmlElement root, string name, string value)
    {
        XmlElement item = doc.CreateElement("item");
        XmlAttribute nameAttr = doc.CreateAttribute("name");
        nameAttr.Value = name;
        item.Attributes.Append(nameAttr);
        XmlAttribute valueAttr = doc.CreateAttribute("value");
        valueAttr.Value = value;
        item.Attributes.Append(valueAttr);
        root.AppendChild(item);
    }
}
