using System.Collections.Concurrent;
using System.Xml;
using Weldalio.Core.Protocols;

namespace Product.Voyager.Trade.TradeProtocol.HandleCopyHqDataXml
{
    /// <summary>
    /// Reads the XML records (CPYDATA_HQ_DATA_XML) that the trading client sends: the record's text is the
    /// message head (IpcHelpers.IpcXmlHead: flag, sizes, style) followed by the XML, so the XML is
    /// the text from its declaration, or from the first tag when it has none.
    /// </summary>
    internal static class HqDataXmlParser
    {
        /// <summary>The XML of a record's text, without the head and trailing zeros; empty when it holds no tag.</summary>
        public static string GetXmlContent(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
            {
                return string.Empty;
            }
            int start = rawData.IndexOf("<?xml", System.StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                start = rawData.IndexOf('<');
            }
            return start < 0 ? string.Empty : rawData.Substring(start).TrimEnd('\0', ' ', '\r', '\n', '\t');
        }

        /// <summary>The record's XML as a document, or null when the text holds no well-formed XML.</summary>
        public static XmlDocument GetXmlDocument(string rawData)
        {
            var content = GetXmlContent(rawData);
            if (content.Length == 0)
            {
                return null;
            }
            var document = new XmlDocument();
            try
            {
                document.LoadXml(content);
                return document;
            }
            catch (XmlException ex)
            {
                Logger.Error("交易端XML数据解析失败: " + ex.Message);
                return null;
            }
        }
    }

    /// <summary>net48's ConcurrentBag has no Clear; the handler's push jobs are dropped with this one.</summary>
    internal static class ConcurrentBagExtensions
    {
        public static void Clear<T>(this ConcurrentBag<T> bag)
        {
            while (bag.TryTake(out _))
            {
                continue;
            }
        }
    }
}
