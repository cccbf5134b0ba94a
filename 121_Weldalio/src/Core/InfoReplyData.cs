/*
 * Turns news and announcement data into a list of InfoReplyDataItem values, with one constructor
 * for each source format. The formats are XML from a version-2 response, RSS XML, and two JSON
 * layouts that DataHelpers.JsonToXElement converts to XML first. Parsing is lenient: a failure is
 * logged and the items read before it are kept, and in both JSON forms a bad item is skipped on
 * its own. Only the version-2 constructor records statistics and sets the timeout and XML-error
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Diagnostics;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    public class InfoReplyData : ReplyData
    {
        /// <summary>
        /// Set from the response before any other check, so a timeout is reported even when the
        /// response is bad and nothing is parsed.
        /// </summary>
        private bool _IsTimeOutResponse = false;
        public bool IsTimeOut { get { return _IsTimeOutResponse; } }
        private bool _IsXmlException = false;
        public bool IsXmlException { get { return _IsXmlException; } }
        public List<InfoReplyDataItem> data { get; } = new List<InfoReplyDataItem>();

        public InfoReplyData(DataResponseV2 data_response)
        {
            var dtStart = DateTime.Now;
            try
            {
                _IsTimeOutResponse = data_response.IsTimeOutResponse;
                // A bad response returns from inside the try, so no items and no statistics are
                // added. The same check is made again after AsString.
                if (data_response.IsBad) return;
                string data = data_response.AsString();
                if (data_response.IsBad) return;
                string str_xml = data.Replace("\x0001", "");
                // The marker text is replaced by the closing tags given, so that the parse below
                // can still complete.
                if (str_xml.Contains("sto[…]"))
                    str_xml = str_xml.Replace("sto[…]", "stock></data></dataset></infodata>");
                XElement xml_root = XElement.Parse(str_xml);
                int info_id = Convert.ToInt32(xml_root.XPathSelectElement("/dataset").Attribute("infoid").Value);
                // An unknown infoid gives a null node, and using it throws into the general catch,
                // which logs the tree's node count.
                InfoTreeNode treeNode = DataCenterExtension.info_tree.GetTreeNode(info_id);
                IEnumerable<XElement> dataNodes = xml_root.XPathSelectElements("/dataset/data");
                foreach (var dataNode in dataNodes)
                {
                    var opNode = dataNode.Element("op");
                    // Entries whose op element is "1" are left out; entries without an op element
                    // are kept.
                    if (opNode != null && opNode.Value == "1")
                    {
                        continue;
                    }

                    DateTime time = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(dataNode.Element("time").Value));
                    string id = dataNode.Element("id").Value;
                    // %3 in the node's template becomes the item date as yyyyMMdd (for example
                    // 20240105), and {guid} becomes the item id.
                    string url_real = treeNode.Url.Replace("%3", time.ToString("yyyyMMdd"));
                    url_real = url_real.Replace("{guid}", id);

                    string[] code_values = dataNode.Element("code").Value.Split(':');
                    // The code is read as "market:code", where the market is an old numeric ID; a
                    // code without ':' or with a non-numeric market skips only that entry.
                    if (code_values.Length < 2 || !short.TryParse(code_values[0], out short old_market_id))
                    {
                        continue;
                    }
                    Security security = new Security(Market.ParseFromOldID(old_market_id), code_values[1]);
                    string title = dataNode.Element("title").Value;
                    string proeprties = dataNode.Element("properties").Value;

                    long ctime_num = 0;
                    long sctime_num = 0;
                    string summary = "";
                    // Properties are newline-separated key=value lines. Only summ, ctime and
                    // sctime are read, and a later line with the same key overwrites an earlier
                    // one.
                    if (proeprties.Length > 0)
                    {
                        string[] propert_array = proeprties.Split('\n');
                        foreach (var item in propert_array)
                        {
                            var summaryArray = item.Split(new[] { '=' });
                            if (summaryArray.Count() > 1)
                            {
                                if (summaryArray[0] == "summ")
                                {
                                    // When the summary itself contains '=', the split gives more
                                    // than two parts. In that case everything after the five
                                    // characters of "summ=" is taken whole, so "summ=a=b" gives
                                    // "a=b".
                                    if (summaryArray.Length > 2)
                                    {
                                        if (item.Length > 5)
                                        {
                                            var Length = item.Length;
                                            summary = item.Substring(5, Length - 5);
                                        }
                                    }
                                    else
                                    {
                                        summary = summaryArray[1];
                                    }

                                }
                                if (summaryArray[0] == "ctime")
                                {
                                    // A non-numeric ctime or sctime throws, which ends the whole
                                    // parse in the general catch with the items added so far.
                                    ctime_num = Convert.ToInt64(summaryArray[1]);
                                }
                                if (summaryArray[0] == "sctime")
                                {
                                    sctime_num = Convert.ToInt64(summaryArray[1]);
                                }
                            }

                        }
                    }

                    InfoReplyDataItem infoItem = new InfoReplyDataItem()
                    {
                        id = id,
                        time = time,
                        title = title,
                        security = security,
                        url = url_real,
                        properties = proeprties,
                        summary = summary,
                        ctime = WeldalioHelper.UnixTimeStampToDateTime(ctime_num),
                        sctime = WeldalioHelper.UnixTimeStampToDateTime(sctime_num),
                    };
                    // ctime replaces the time element only when it is at least 1000 and converts
                    // to a year from 1970 on. A missing ctime stays 0 and so keeps the time
                    // element's value.
                    if (infoItem.ctime.Year >= 1970 && ctime_num >= 1000)
                    {
                        infoItem.time = infoItem.ctime;
                    }

                    this.data.Add(infoItem);
                }

            }
            catch (XmlException ex)
            {
                // Malformed XML sets IsXmlException, while other errors are only logged. In both
                // cases the items already added stay, and statistics are recorded after the catch.
                _IsXmlException = true;
                System.Diagnostics.Debugger.Log(0, "", "xml格式错误： " + ex.Message + " ");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Log(0, "", " " + ex.Message + " ");
                // The tree can be null at this point, so it is checked before its node count is
                // logged.
                if (DataCenterExtension.info_tree != null)
                {
                    System.Diagnostics.Debugger.Log(0, "", $"tree_nodes count为: {DataCenterExtension.info_tree.tree_nodes.Count} ");
                }
                
            }
            AddStatisticInfo(new List<DataResponseV2>() { data_response }, dtStart);
        }
        /// <summary>
        /// Parses RSS items; any error is logged and leaves the items read up to that point.
        /// </summary>
        public InfoReplyData(string rss_xml)
        {
            // A null input leaves the list empty.
            if (rss_xml == null) return;

            try
            {
                string str_xml = rss_xml;
                XElement xml_root = XElement.Parse(str_xml);
                IEnumerable<XElement> dataNodes = xml_root.XPathSelectElements("/channel/item");

                foreach (var dataNode in dataNodes)
                {
                    // DateTime.Parse reads pubDate using the current culture's formats. A date it
                    // cannot read, or a missing child element, ends the parse with the earlier
                    // items kept.
                    DateTime time = DateTime.Parse(dataNode.Element("pubDate").Value);
                    string title = dataNode.Element("title").Value;
                    string url = dataNode.Element("clientlink").Value;
                    string summary = dataNode.Element("description").Value;

                    InfoReplyDataItem item = new InfoReplyDataItem()
                    {
                        time = time,
                        title = title,
                        url = url,
                        summary = summary
                    };

                    this.data.Add(item);
                }

            }
            catch (Exception ex)
            {
                Logger.Info("解析RSS 失败" + ex.ToString());
            }
            
        }

        public InfoReplyData(string jsonString, bool isFutures)
        {
            try
            {
                XElement xml_root = DataHelpers.JsonToXElement(jsonString);
                // An errorcode other than "0" returns with an empty list. A missing errorcode
                // element throws, and the outer catch logs it.
                if (xml_root.Element("errorcode").Value != "0")
                    return;
                var dataNode = xml_root.Element("data");
                if (dataNode == null)
                    return;
                var arrayNodes = dataNode.Element("pageItems");
                if (arrayNodes == null)
                    return;
              
                foreach (var newsNode in arrayNodes.Elements())
                {
                    try
                    {
                        var titleNode = newsNode.Element("title");
                        var urlNode = newsNode.Element("url");
                        var ctimeNode = newsNode.Element("ctime");
                        var seqNode = newsNode.Element("seq");
                        var sourceNode = newsNode.Element("source");

                        // An item missing a required node is skipped.
                        if (titleNode == null || urlNode == null || ctimeNode == null || seqNode == null)
                            continue;
                        string title = titleNode.Value;
                        string url = urlNode.Value;
                        string ctime = ctimeNode.Value;
                        string seq = seqNode.Value;
                        DateTime time_ctime = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(ctime));
                        string date = time_ctime.ToString("yyyyMMdd");

                        // When the source node contains the text given here, the item's own url is
                        // used. Otherwise the URL is built from the fixed template with the ctime
                        // date and seq, so date 20240105 and seq 123 give
                        // ".../20240105/123.shtml?".
                        string urlHref = sourceNode != null && sourceNode.Value.Contains("同顺号") ? url : $"http://news.example/field/{date}/{seq}.shtml?";
                        // HTML markup is stripped from the title before it is stored.
                        var clearTitle = WeldalioHelper.GetPlainHtmlValue(title);
                        InfoReplyDataItem item = new InfoReplyDataItem()
                        {
                            time = time_ctime,
                            title = clearTitle,
                            url = urlHref,
                        };

                        this.data.Add(item);
                    }
                    catch (Exception ex) 
                    {
                        Logger.Info("FuturesNewsWiget 解析Json 失败。" + ex.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Info("解析Json 失败" + ex.ToString());
            }
        }

   
        public InfoReplyData(string str_json, int json_length)
        {
            try
            {
                XElement xml_root = DataHelpers.JsonToXElement(str_json);
                if (xml_root.Element("errorcode").Value != "0")
                    return;
                var arrayNodes = xml_root.Element("result");
                if (arrayNodes == null)
                    return;
                foreach (var newsNode in arrayNodes.Elements())
                {
                    try
                    {
                        var titleNode = newsNode.Element("title");
                        var urlNode = newsNode.Element("url");
                        var ctimeNode = newsNode.Element("ctime");
                        // An item missing one of these nodes is skipped too.
                        if (titleNode == null || urlNode == null || ctimeNode == null)
                            continue;
                        string title = titleNode.Value;
                        string url = urlNode.Value;
                        string ctime = ctimeNode.Value;
                        DateTime time_ctime = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(ctime));
                        InfoReplyDataItem item = new InfoReplyDataItem()
                        {
                            time = time_ctime,
                            title = title,
                            url = url,
                        };

                        this.data.Add(item);
                    }
                    catch { }

                }
            }
            catch (Exception ex)
            {
                Logger.Info("解析Json 失败" + ex.ToString());
            }
        }
        /// <summary>
        /// The caller's list replaces the initialised empty list, so changes made through either
        /// reference are shared. No statistics are recorded.
        /// </summary>
        public InfoReplyData(List<InfoReplyDataItem> data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Because this is a struct, an item read from the list is a copy. Changing that copy leaves
    /// the list entry unchanged unless the item is stored back.
    /// </summary>
    public struct InfoReplyDataItem
    {
        public Security security { get; set; }
        public DateTime time { get; set; }
        public DateTime ctime { get; set; }
        public DateTime sctime { get; set; }
        public string title { get; set; }
        public string url { get; set; }
        public string id { get; set; }
        public string summary { get; set; }
        public string properties { get; set; }
        public string extra_name { get; set; }
        public bool show_date { get; set; }
    }
}
