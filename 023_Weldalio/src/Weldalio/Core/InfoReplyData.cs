/*
 * Turns server replies into reply objects: news-style info items, industry member lists, market
 * security lists and sorted security collections. Each constructor parses its input once and fills
 * the object's lists and counts, with no later parsing step. A bad response generally yields an
 * empty result and returns before AddStatisticInfo is called. When parsing fails partway, the
 * exception is caught and logged, and items added before the failure stay in place. InfoReplyData
 * can also mark timeouts and malformed XML, so callers can tell these cases apart from an empty
 * feed.
 */
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Weldalio.Core;
using static Weldalio.Core.DataCenterExtension;
using Weldalio.Core.Data;
using System.Xml.Linq;
using System.Xml;
using Weldalio.Core.Protocols;
using system = System;
using App.Text;
using Weldalio.Core.Common;
using System.Xml.XPath;
using System.Net.Http;

namespace Weldalio.Core
{
    /// <summary>
    /// One info entry. It is a mutable struct, so an item read from a List is a copy: changing its
    /// properties has no effect on the list until the copy is written back.
    /// </summary>
    public struct InfoReplyDataItem
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties appear in
        /// its variable windows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Security m_security;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime m_time;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime m_ctime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime m_sctime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_title;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_url;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_summary;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_properties;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_extra_name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_show_date;

        /// <summary>
        /// The readonly getters let these properties be read on readonly instances without a
        /// defensive copy of the struct.
        /// </summary>
        public Security security { readonly get => m_security; set => m_security = value; }
        public DateTime time { readonly get => m_time; set => m_time = value; }
        // the ctime most of the time will not be set, for json it needs
        public DateTime ctime { readonly get => m_ctime; set => m_ctime = value; }
        //this time is time of processing system selection, only used for xml, same as bigtrack infotype time
        public DateTime sctime { readonly get => m_sctime; set => m_sctime = value; }
        public string title { readonly get => m_title; set => m_title = value; }
        public string url { readonly get => m_url; set => m_url = value; }
        public string id { readonly get => m_id; set => m_id = value; }
        public string summary { readonly get => m_summary; set => m_summary = value; }
        /// <summary>
        /// Holds the raw newline-separated key=value text from which the XML constructor extracts
        /// summary, ctime and sctime.
        /// </summary>
        public string properties { readonly get => m_properties; set => m_properties = value; }
        public string extra_name { readonly get => m_extra_name; set => m_extra_name = value; }
        public bool show_date { readonly get => m_show_date; set => m_show_date = value; }
    };

    /// <summary>
    /// Holds the list of info items built from one of several source formats. The overload is
    /// chosen by parameter types: a DataResponseV2 is read as XML, a single string as RSS, string
    /// plus bool or string plus int as two JSON layouts, and a List is adopted as is.
    /// </summary>
    public class InfoReplyData : ReplyData
    {
        /// <summary>
        /// Constructors add to this list through the data property. The list constructor replaces
        /// it with the caller's list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<InfoReplyDataItem> m_data = new();
        /// <summary>
        /// Copied from the response before the bad check, so a timed-out reply reports the timeout
        /// even though it has no items.
        /// </summary>
        bool m_IsTimeOut = false;
        bool m_IsXmlException = false;

        /// <summary>
        /// Parses an XML info reply. A tree id selects an InfoTree node, and that node's Url is the
        /// template for each item's link. Each matching element then becomes one item, unless it is
        /// shielded or has an unusable security.
        /// </summary>
        public InfoReplyData(Weldalio.Core.Protocols.DataResponseV2 data_response)
        {
            var start = DateTime.Now;
            try
            {
                m_IsTimeOut = data_response.IsTimeOutResponse;
                if (data_response.IsBad)
                {
                    // Returning here leaves the constructor, so the AddStatisticInfo call after
                    // the try/catch is skipped for bad responses.
                    return;
                }

                string result = data_response.AsString();
                
                // Checked again after the payload is read. A response that is bad at this point
                // also ends with no items and no statistics.
                if (data_response.IsBad) return;

                // These text substitutions run before XElement.Parse, so the parser only ever sees
                // the adjusted text.
                string xml_str = result.Replace(StringTable.CachedString953(), StringTable.Text64());
                if (xml_str.Contains(StringTable.CachedString978()))
                {
                    xml_str = xml_str.Replace(StringTable.CachedString978(), StringTable.CachedString979());
                }

                XElement response = XElement.Parse(xml_str);


                // A missing element or attribute, or a non-numeric id, throws here. The general
                // catch below handles it, and no items are read.
                int tree_id = Convert.ToInt32(response.XPathSelectElement(StringTable.CachedString955()).Attribute(StringTable.CachedString956()).Value);
                // info_tree is the static member brought in by the using static import of
                // DataCenterExtension.
                InfoTree infoTree = info_tree;
                InfoTreeNode tree_node = infoTree.GetTreeNode(tree_id);
                var info_elements = response.XPathSelectElements(StringTable.CachedString980());
                foreach (var info_ele in info_elements)
                {
                    //阿里云上sls_shield有值时，是屏蔽的资讯，直接跳过
                    var sls_shield = info_ele.Element(StringTable.CachedString981());
                    // Shielded entries are dropped before any other field is read, so they cannot
                    // cause parse errors.
                    if (sls_shield != null && sls_shield.Value == StringTable.Text133())
                    {
                        continue;
                    }
                    // The element holds a Unix timestamp. A missing element or a non-numeric value
                    // throws and ends the whole loop, keeping the items already added.
                    DateTime info_time = WeldalioHelper.UnixTimeStampToDateTime(
                        Convert.ToInt64(info_ele.Element(StringTable.Text101()).Value));
                    string infoID = info_ele.Element(StringTable.Text276()).Value;
                    // The node's Url is a template: one placeholder becomes the item date in the
                    // Text114 format, the other becomes the item id.
                    string info_url = tree_node.Url.Replace(StringTable.CachedString982(), info_time.ToString(StringTable.Text114()));
                    info_url = info_url.Replace(StringTable.CachedString962(), infoID);
                    string marketsecurity = info_ele.Element(StringTable.Text80()).Value;
                    // The security field is "market:code", where the market is an old numeric id;
                    // a value without ':' or with a non-numeric market skips only that item.
                    string[] ms_string = marketsecurity.Split(':');
                    if (ms_string.Length < 2 || !short.TryParse(ms_string[0], out short old_market_id))
                    {
                        continue;
                    }
                    // The numeric part is mapped through the old market id, and the code after ':'
                    // is then read within that market.
                    Market market = Market.ParseFromOldID(old_market_id);
                    Security security = Security.FromString(market, ms_string[1]);

                    string title = info_ele.Element(StringTable.CachedString957()).Value;
                    // properties must be present. A missing title or properties element throws and
                    // ends the loop for all remaining items.
                    string properties = info_ele.Element(StringTable.CachedString983()).Value;
                    long entry_time = 0, release_time = 0;
                    string summary = StringTable.Text64();
                    // Each line of properties is key=value. A line without '=' splits into one
                    // part and is ignored; a line whose key matches none of the three keys changes
                    // nothing.
                    if (properties.Length > 0)
                    {
                        string[] property = properties.Split('\n');
                        foreach (string property_item in property)
                        {
                            string[] property_attribute = property_item.Split('=');
                            if (property_attribute.Length > 1)
                            {
                                if (property_attribute[0] == StringTable.CachedString984())
                                {
                                    // More than two parts means the value itself contains '=', for
                                    // example key=a=b splits into three. The raw line is then used
                                    // from character index 5 onward, so the '=' inside the summary
                                    // is kept.
                                    if (property_attribute.Length > 2)
                                    {
                                        if (property_item.Length > 5)
                                        {
                                            summary = property_item.Substring(5, property_item.Length - 5);
                                        }
                                    }
                                    else
                                    {
                                        summary = property_attribute[1];
                                    }
                                }
                                if (property_attribute[0] == StringTable.CachedString985())
                                {
                                    // Convert.ToInt64 throws on a non-numeric value, which ends
                                    // the loop for all later items, not just this one.
                                    entry_time = Convert.ToInt64(property_attribute[1]);
                                }
                                if (property_attribute[0] == StringTable.CachedString986())
                                {
                                    release_time = Convert.ToInt64(property_attribute[1]);
                                }
                            }
                        }
                    }

                    // When a timestamp key is absent, its value stays 0, and ctime or sctime is
                    // built from 0.
                    var item = new InfoReplyDataItem
                    {
                        id = infoID,
                        time = info_time,
                        title = title,
                        security = security,
                        url = info_url,
                        properties = properties,
                        summary = summary,
                        ctime = WeldalioHelper.UnixTimeStampToDateTime(entry_time),
                        sctime = WeldalioHelper.UnixTimeStampToDateTime(release_time)
                    };
                    // Decides which time the item shows. With entry_time 0 (absent), the condition
                    // holds and time keeps the feed timestamp. With entry_time of at least 1000
                    // and ctime in 1970 or later, time is replaced by ctime.
                    if (item.ctime.Year < 1970 || entry_time < 1000)
                    {
                        //忽略掉自选异动添加个股质聘回来的时候ctime为2001（单位是秒，漏*1000了）并且time是较新的时间的资讯
                    }
                    else
                    {
                        item.time = item.ctime;
                    }
                    // Adds to the same list that the data property exposes.
                    data.Add(item);
                }
            }
            catch (XmlException ex)
            {
                // Lets callers tell malformed XML apart from a reply that simply had no entries.
                m_IsXmlException = true;
                Debugger.Log(0, StringTable.Text64(), StringTable.CachedString987() + ex.Message + StringTable.Text45());
            }
            catch (Exception ex)
            {
                Debugger.Log(0, StringTable.Text64(), StringTable.Text45() + ex.Message + StringTable.Text45());
                // The tree node count is logged only when the static tree exists, so the logging
                // itself cannot throw on a null tree.
                if (DataCenterExtension.info_tree != null)
                {
                    Debugger.Log(0, StringTable.Text64(), string.Format(StringTable.CachedString988(), DataCenterExtension.info_tree.tree_nodes.Count));
                }
            }
            // This call runs after both catch blocks, so statistics are recorded even when parsing
            // failed. Only the early bad-response returns skip it.
            AddStatisticInfo(new List<DataResponseV2> { data_response }, start);
        }


        /// <summary>
        /// Parses an RSS-style document. Only time, title, url and summary are filled; security,
        /// id, ctime and the other fields keep their defaults.
        /// </summary>
        public InfoReplyData(string rss_xml)
        {
            // A null feed leaves data empty; any parse failure is logged, keeping the
            // items read so far.
            if (rss_xml == null) return;

            try
            {
                XElement response = XElement.Parse(rss_xml);

                var info_elements = response.XPathSelectElements(StringTable.CachedString989());
                foreach (var info_ele in info_elements)
                {
                    // DateTime.Parse uses the current culture. A missing element or an unparsable
                    // date throws and ends the loop through the catch below.
                    DateTime info_time = DateTime.Parse(info_ele.Element(StringTable.CachedString990()).Value);
                    string title = info_ele.Element(StringTable.CachedString957()).Value;
                    string url = info_ele.Element(StringTable.CachedString991()).Value;
                    string summary = info_ele.Element(StringTable.CachedString992()).Value;
                    InfoReplyDataItem item = new InfoReplyDataItem
                    {
                        time = info_time,
                        title = title,
                        url = url,
                        summary = summary
                    };
                    data.Add(item);
                }

            }
            catch (Exception ex)
            {
                Protocols.Logger.Info(ex.ToString(), true);
            }
        }

        /// <summary>
        /// Parses one JSON layout in which the items sit two levels down, under content and then a
        /// data element. It first converts the JSON to XElement, so lookups work the same way as in
        /// the XML constructor.
        /// </summary>
        public InfoReplyData(string jsonString, bool isFutures)
        {
            try
            {
                XElement root = DataHelpers.JsonToXElement(jsonString);
                string content_code = root.Element(StringTable.CachedString963()).Value;
                // Items are read only when the code element equals the expected constant;
                // otherwise data stays empty. A missing code element throws and is logged by the
                // outer catch.
                if (content_code == StringTable.Text62())
                {
                    XElement content = root.Element(StringTable.Text255());
                    if (content != null)
                    {
                        XElement data = content.Element(StringTable.CachedString993());
                        if (data != null)
                        {
                            // These three values are declared outside the loop. An item that lacks
                            // any of the four required elements therefore reuses the title, url
                            // and time of the previous item.
                            string info_title = StringTable.Text64(), info_url = StringTable.Text64(), info_time = StringTable.Text64();
                            foreach (XElement infoItem in data.Elements())
                            {
                                // The try is inside the loop, so a bad item is logged and skipped
                                // while the later items are still read.
                                try
                                {
                                    XElement infoTitle = infoItem.Element(StringTable.CachedString957());
                                    XElement infoUrl = infoItem.Element(StringTable.CachedString994());
                                    XElement infoTime = infoItem.Element(StringTable.CachedString985());
                                    XElement infoDate = infoItem.Element(StringTable.CachedString995());
                                    XElement title = infoItem.Element(StringTable.GetString767());
                                    // Unlike the three values above, info_date is reset for each
                                    // item and falls back to its default when elements are
                                    // missing.
                                    string info_date = StringTable.Text64();
                                    if (infoTitle != null && infoUrl != null
                                        && infoTime != null && infoDate != null)
                                    {
                                        info_title = infoTitle.Value;
                                        info_url = infoUrl.Value;
                                        info_time = infoTime.Value;
                                        info_date = infoDate.Value;
                                    }
                                    DateTime time = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(info_time));
                                    string timeStr = time.ToString(StringTable.Text114());
                                    // If the item has this title element and it contains the
                                    // marker string, the item's own url is used. Otherwise a url
                                    // is formatted from the item time in the Text114 format and
                                    // info_date.
                                    string url = (title != null && (title.Value).Contains(StringTable.CachedString996()))
                                        ? info_url
                                        : string.Format(StringTable.CachedString997(), timeStr, info_date);
                                    // The title is stored with its HTML markup removed.
                                    string originalTitle = Weldalio.Core.Protocols.WeldalioHelper.GetPlainHtmlValue(info_title);
                                    var item = new InfoReplyDataItem
                                    {
                                        time = time,
                                        title = originalTitle,
                                        url = url
                                    };
                                    this.data.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    Protocols.Logger.Info(StringTable.CachedString998() + ex.ToString(), true);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Protocols.Logger.Info(StringTable.CachedString999() + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Parses a second JSON layout in which the items are the direct children of the content
        /// element. Here only title, url and time are required.
        /// </summary>
        public InfoReplyData(string str_json, int json_length)
        {
            try
            {
                XElement root = DataHelpers.JsonToXElement(str_json);
                string content_code = root.Element(StringTable.CachedString963()).Value;
                if (content_code == StringTable.Text62())
                {
                    XElement content = root.Element(StringTable.CachedString969());
                    if (content != null)
                    {
                        // As in the constructor above, these values carry over from the previous
                        // item when one of the three elements is missing.
                        string info_title = StringTable.Text64(), info_url = StringTable.Text64(), info_time = StringTable.Text64();
                        foreach (XElement infoItem in content.Elements())
                        {
                            try
                            {

                                XElement infoTitle = infoItem.Element(StringTable.CachedString957());
                                XElement infoUrl = infoItem.Element(StringTable.CachedString994());
                                XElement infoTime = infoItem.Element(StringTable.CachedString985());
                                if (infoTitle != null && infoUrl != null && infoTime != null)
                                {
                                    info_title = infoTitle.Value;
                                    info_url = infoUrl.Value;
                                    info_time = infoTime.Value;
                                }
                                DateTime time = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(info_time));
                                var item = new InfoReplyDataItem
                                {
                                    time = time,
                                    title = info_title,
                                    url = info_url
                                };
                                data.Add(item);
                            }
                            catch (Exception)
                            {
                             
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only failures outside the item loop reach this log, such as a JSON conversion
                // error or a missing code element.
                Protocols.Logger.Info(ex.ToString(), true);
            }
        }

        /// <summary>
        /// The caller's list becomes the backing list itself, not a copy, so later changes on
        /// either side are visible through data.
        /// </summary>
        public InfoReplyData(List<InfoReplyDataItem> data)
        {
            this.m_data = data;
        }
        /// <summary>
        /// Returns the live list, so callers can add or remove items directly.
        /// </summary>
        public List<InfoReplyDataItem> data { get => this.m_data; }

        public bool IsTimeOut
        {
            get
            {
                return m_IsTimeOut;
            }
        }

        public bool IsXmlException
        {
            get
            {
                return m_IsXmlException;
            }
        }
    }

    /// <summary>
    /// Holds the member securities of an industry, parsed from a comma-separated text reply.
    /// </summary>
    public class DetailIndustryReplyData : ReplyData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Security> m_securities;

        public List<Security> Securities 
        { 
            get => m_securities;
            private set => m_securities = value; 
        }

        public DetailIndustryReplyData(DataResponseV2 rsp_v2)
        {
            var start = DateTime.Now;
            // A bad response gives an empty list, not null, and records no statistics.
            if (rsp_v2.IsBad)
            {
                Securities = new List<Security>();
            }
            else
            {
                Parse(rsp_v2);
                AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, start);
            }
        }

        private void Parse(DataResponseV2 dataResponse)
        {
            string text = dataResponse.AsString();
            // Tokens of five characters or fewer are dropped. For example, the text a,,123456
            // yields one security, built from 123456.
            Securities = text.Split(',')
                .Where(item => !string.IsNullOrEmpty(item) && item.Length > 5)
                .Select(item => Security.FromString(item)).ToList();
        }
    }

    /// <summary>
    /// Holds a list of market securities, along with a total count that may be larger than the
    /// list.
    /// </summary>
    public class MarketListReplyData : ReplyData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Security> m_securities;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_total_count;//表示总共的个数
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Market m_market; //如果数据源是一个混合市场的，这个值是0
        public List<Security> securities { get => m_securities; private set => m_securities = value; }
        public int total_count { get => m_total_count; private set => m_total_count = value; }
        /// <summary>
        /// None of the constructors set this; it can only be set from outside.
        /// </summary>
        public Market market { get => m_market; set => m_market = value; }

        /// <summary>
        /// A bad response leaves securities null and total_count 0, and records no statistics.
        /// </summary>
        public MarketListReplyData(DataResponseV2 data_response)
        {
            var start = DateTime.Now;
            if (data_response.IsBad)
            {

            }
            else
            {
                var dt = data_response.AsMergedSingleDataTable();
                // The as string cast passes null to Security.FromString for a cell that is not a
                // string.
                securities = dt.Rows.Cast<DataRow>().Select(
                    dr => Security.FromString(dr[StringTable.Text79()] as string)
                    ).ToList();

                // total_count comes from the first quote fields. When that field is absent, it
                // stays 0 even though securities has entries.
                var ps = data_response.GetFirstQuoteFields();
                if (ps.ContainsKey(Weldalio.Core.QuoteFields.total_count))
                {
                    total_count = ps[Weldalio.Core.QuoteFields.total_count].ValueAsInt32();
                }
                AddStatisticInfo(new List<DataResponseV2> { data_response }, start);
            }
        }

        /// <summary>
        /// Keeps the rows whose exchange column matches exchangeName, ignoring case, and returns
        /// one page of them. sortBegin is the number of matches to skip and sortCount is the page
        /// size.
        /// </summary>
        public MarketListReplyData(DataResponseV2 dataResponse, string exchangeName, int sortBegin = 0, int sortCount = 1024)
        {
            var start = DateTime.Now;
            if (dataResponse.IsBad)
            {

            }
            else
            {
                var dt = dataResponse.AsMergedSingleDataTable();
                var resultSources = dt.Rows.Cast<DataRow>().Where(cell => cell[StringTable.ExchangeColumn()].ToString().Equals(exchangeName, StringComparison.OrdinalIgnoreCase)).Select(
                    dr => Security.FromString(dr[StringTable.Text79()].ToString())
                    );
                // Here total_count is the number of matching rows, not the server's total.
                total_count = resultSources.Count();

                var ps = dataResponse.GetFirstQuoteFields();
                if (ps.ContainsKey(Weldalio.Core.QuoteFields.total_count))
                {
                    // The page size is capped by the server total. For example, with 50 matches,
                    // sortBegin 10, sortCount 1024 and a server total of 30, the page holds
                    // matches 10 through 39.
                    sortCount = Math.Min(sortCount, ps[Weldalio.Core.QuoteFields.total_count].ValueAsInt32());
                }
                securities = resultSources.Skip(sortBegin).Take(sortCount).ToList();

                AddStatisticInfo(new List<DataResponseV2> { dataResponse }, start);
            }
        }

        /// <summary>
        /// The given list is stored by reference together with the caller's count.
        /// </summary>
        public MarketListReplyData(List<Security> secutities, int total_count)
        {
            securities = secutities;
            this.total_count = total_count;
        }
    }

    /// <summary>
    /// Holds the securities of a sorted request and the reported total. A total of -1 means the
    /// count is unknown.
    /// </summary>
    public class SortedCollectionReplyData : ReplyData
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Security> m_securities;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_total;

        public SortedCollectionReplyData(DataResponseV2 rsp_v2) 
        {
            var start = DateTime.Now;
            // A bad response gives an empty list with total 0 and records no statistics.
            if (rsp_v2.IsBad)
            {
                securities = new List<Security>();
                total = 0;
            }
            else
            {
                Parse(rsp_v2);
                AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, start);
            }

        }

        /// <summary>
        /// Chooses a parsing path by the sort field: Wencai fields are sorted by
        /// WencaiRealtimeReplyData, the industry field is read as text lines, and any other field
        /// is read from the first response's table.
        /// </summary>
        public SortedCollectionReplyData(IEnumerable<DataResponseV2> rsp_v2s, SortArgs sort_args, List<Security> requestSecurities = null)
        {
            var start = DateTime.Now;
            if (sort_args.sort_by is IwencaiField)
            {
                // All responses, together with the requested securities, go to the Wencai reply,
                // and its sort result supplies both the securities and the total.
                var wencaiRealtime = new WencaiRealtimeReplyData(rsp_v2s, requestSecurities);
                var wencaiSortReplay = wencaiRealtime.sort(sort_args);
                this.securities = wencaiSortReplay.securities;
                this.total = wencaiSortReplay.total;
            }
            else if (sort_args.sort_by.Equals(Weldalio.Core.QuoteFields.industry))
            {
                // Only the first response is used. First throws on an empty sequence, and nothing
                // in this constructor catches that.
                var item = rsp_v2s.First();
                if (item.IsBad)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                var text = item.AsString();
                // Each line that contains a comma yields one security, taken from the text before
                // the first comma. For example, the line X,Y gives X. Lines without a comma are
                // skipped.
                var result = text.Split('\n')
                    .Where(item => item.Contains(','))
                    .Select(item => Security.FromString(item.Substring(0, item.IndexOf(','))))
                    .ToList();
                securities = result;
                // The industry text carries no total, so -1 marks the count as unknown.
                total = -1;
            }
            else
            {
                var item = rsp_v2s.First();
                if (item.IsBad)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                Parse(item);
                if (requestSecurities != null)
                {
                    // Requested securities that are null or bad are appended after the parsed
                    // ones, and each one adds to total. For example, 20 parsed securities with
                    // total 100 plus 3 such requests give 23 securities and a total of 103.
                    var unknownSecurities = requestSecurities
                        .Where(x => Security.IsNullOrBad(x))
                        .ToList();
                    securities.AddRange(unknownSecurities);
                    total += unknownSecurities.Count();
                }
            }
            // Statistics cover every response passed in. The early returns on a bad first response
            // skip this call.
            AddStatisticInfo(rsp_v2s, start);
        }

        /// <summary>
        /// Same three-way choice as above, but for a single response. The Wencai branch does not
        /// check IsBad, and it keeps only the securities that are neither null nor bad.
        /// </summary>
        public SortedCollectionReplyData(DataResponseV2 rsp_v2s, SortArgs sort_args)
        {
            var start = DateTime.Now;
            if (sort_args.sort_by is IwencaiField)
            {
                var wencaiRealtime = new WencaiRealtimeReplyData(rsp_v2s);
                var result = wencaiRealtime.securities
                    .Where(x => !Security.IsNullOrBad(x))
                    .ToList();
                securities = result;
                total = -1;
                // result might be sliced by length, but fields such as 昨收 (which is i_38990 in all_platestock)
                // will be occupied by 子行業 (which is also i_38990 in lxhk_sw_first_industry.wc.xml)
            }
            else if (sort_args.sort_by.Equals(Weldalio.Core.QuoteFields.industry))
            {
                if (rsp_v2s.IsBad)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                var text = rsp_v2s.AsString();
                var result = text.Split('\n')
                    .Where(item => item.Contains(','))
                    .Select(item => Security.FromString(item.Substring(0, item.IndexOf(','))))
                    .ToList();
                securities = result;
                total = -1;
            } else
            {
                if (rsp_v2s.IsBad)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                // For a non-Wencai, non-industry sort, total comes from Parse, and no requested
                // securities are appended.
                Parse(rsp_v2s);
            }
            AddStatisticInfo(new List<DataResponseV2> { rsp_v2s }, start);
        }


        /// <summary>
        /// 在以下情况下生成默认的SortedCollectionReplyData
        /// 1.概念成分股：由于BT和SD的产品设计，BT不支持取与用户的选择无关的全量数据，所以对于概念成分股的数据请求交给SD，BT聚合
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="total"></param>
        public SortedCollectionReplyData(List<Security> securities, int total)
        {
            // Both values are stored as given; the list is not copied.
            this.securities = securities;
            this.total = total;
        }

        /// <summary>
        /// Fills securities from the Text79 column of the merged table, and total from the first
        /// quote fields.
        /// </summary>
        private void Parse(DataResponseV2 dataResponse)
        {
            var dt = dataResponse.AsMergedSingleDataTable();
            // A null or empty table gives an empty list with total 0.
            if (dt == null || dt.Rows.Count == 0)
            {
                securities = new List<Security>();
                total = 0;
            }
            else
            {
                securities = dt.Rows.Cast<DataRow>().Select(
                    dr => Security.FromString(dr[StringTable.Text79()] as string)
                    ).ToList();

                // When the total_count field is absent, total keeps its earlier value, which is 0
                // on a new object.
                var ps = dataResponse.GetFirstQuoteFields();
                if (ps.ContainsKey(Weldalio.Core.QuoteFields.total_count))
                {
                    total = ps[Weldalio.Core.QuoteFields.total_count].ValueAsInt32();
                }
            }
        }


        public List<Security> securities { get => m_securities; private set => m_securities = value; }
        /// <summary>
        /// Unlike securities, total has a public setter, so callers can overwrite the parsed count.
        /// </summary>
        public int total { get => m_total; set => m_total = value; }
    };
}
