/*
 * Builds a list of info items from one of three inputs: a data response carrying XML, an XML
 * channel of items, or a JSON string converted to XML; a fourth constructor takes a ready list.
 * Each parsing constructor walks the items, fills InfoReplyDataItem values and swallows any
 * exception. For the XML sources, a failure stops the loop, and data keeps the items added before
 * it. The JSON source skips only the failing post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// Members that a constructor does not set keep their defaults: DateTime.MinValue, null or
    /// false.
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

    public class InfoReplyData : ReplyData
    {
        /// <summary>
        /// Starts empty, so a failed parse still yields an empty list; the list constructor
        /// replaces it with the caller's own list object.
        /// </summary>
        public List<InfoReplyDataItem> data { get; } = new List<InfoReplyDataItem>();

        public InfoReplyData(Protocols.DataResponseV2 data_response)
        {
            try
            {
                if (data_response.IsBad)
                    return;
                string str_data_response = data_response.AsString();
                // IsBad is checked again after AsString, and data stays empty if the response is
                // bad at that point.
                if (data_response.IsBad)
                    return;
                
                // U+0001 is not allowed in XML 1.0, so it is stripped before XElement.Parse.
                string str_xml = str_data_response.Replace("\u0001", "");
                // A payload holding this marker gets the marker replaced by closing tags, so the
                // text parses as well-formed XML.
                if (str_xml.Contains("sto[…]"))
                {
                    str_xml = str_xml.Replace("sto[…]", "stock></data></dataset></infodata>");
                }
                XElement root = XElement.Parse(str_xml);
                
                // The infoid attribute picks the tree node whose Url template is used for every
                // item; a missing attribute throws, and data is left empty.
                int infoid = Convert.ToInt32(root.XPathSelectElement("/dataset").Attribute("infoid").Value);

                var node = DataCenterExtension.info_tree.GetTreeNode(infoid); 
                
                var data_list = root.XPathSelectElements("/dataset/data");
                foreach (var one_element in data_list)
                {
                    DateTime date_time = Protocols.WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(one_element.Element("time").Value));

                    string id = one_element.Element("id").Value;
                    // In the template, "%3" becomes the item's date as eight digits (yyyyMMdd) and
                    // "{guid}" becomes the item id.
                    string url = node.Url.Replace("%3", date_time.ToString("yyyyMMdd"));
                    url = url.Replace("{guid}", id);

                    // The code has the form "market:code", for example "1:ABC"; the market part is
                    // an old numeric id parsed as Int16. A code with no colon throws and ends
                    // parsing of the remaining items.
                    string[] code = one_element.Element("code").Value.Split(':');
                    
                    Market market = Market.ParseFromOldID(Convert.ToInt16(code[0]));
                    Security security = new Security(market, code[1]);

                    string title = one_element.Element("title").Value;

                    var properties = one_element.Element("properties").Value;
                    long ctime = 0;
                    long sctime = 0;
                    string summary = "";
                    // The properties are newline-separated key=value lines; only summ, ctime and
                    // sctime are read, and other keys are ignored.
                    if (properties.Length > 0)
                    {
                        foreach(var prop_seg in properties.Split('\n'))
                        {
                            var prop_ele = prop_seg.Split('=');
                            if (prop_ele.Length > 1)
                            {
                                if (prop_ele[0] == "summ")
                                {
                                    if(prop_ele.Length > 2)//截取到末尾，防止content有=
                                    {
                                        // Everything after the five characters "summ=" is kept, so
                                        // "summ=a=b" gives the summary "a=b".
                                        if (prop_seg.Length > 5)
                                        {
                                            var len = prop_seg.Length;
                                            summary = prop_seg.Substring(5, len-5);
                                        }
                                    }
                                    else
                                    {
                                        summary = prop_ele[1];
                                    }
                                }
                                if (prop_ele[0] == "ctime")
                                {
                                    // A non-numeric ctime or sctime throws and aborts every
                                    // remaining item.
                                    ctime = Convert.ToInt64(prop_ele[1]);
                                }
                                if (prop_ele[0] == "sctime")
                                {
                                    sctime = Convert.ToInt64(prop_ele[1]);
                                }
                            }
                        }
                    }
                    var data_item = new InfoReplyDataItem() { id = id, time = date_time, title = title, security=security, url = url, properties = properties, summary = summary, ctime = Protocols.WeldalioHelper.UnixTimeStampToDateTime(ctime), sctime = Protocols.WeldalioHelper.UnixTimeStampToDateTime(sctime)};
                    // The item takes ctime as its time only when the raw value is at least 1000
                    // and converts to a year of 1970 or later; a missing ctime (0) keeps the time
                    // element.
                    if (data_item.ctime.Year >= 1970 && ctime >= 1000) {
                        data_item.time = data_item.ctime;
                    }
                    data.Add(data_item);
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        public InfoReplyData(string rss_xml)
        {
            // A null input leaves data empty.
            if (rss_xml == null)
                return;
            try
            {
                var xdoc = XElement.Parse(rss_xml);

                var item_elements = xdoc.XPathSelectElements("/channel/item");
                foreach (var one_element in item_elements)
                {
                    // pubDate is parsed in the current culture. A missing element or an unparsable
                    // date throws, which stops the loop with the items gathered so far.
                    DateTime date_time = DateTime.Parse(one_element.Element("pubDate").Value);
                    string title = one_element.Element("title").Value;
                    string url = one_element.Element("clientlink").Value;
                    string summary = one_element.Element("description").Value;
                    var data_item = new InfoReplyDataItem() { time = date_time, title = title, url = url, summary = summary };

                    data.Add(data_item);
                }
            }
            catch
            {
                //do nothing
            }
        }

        public InfoReplyData(string str_json, int json_length)
        {
            try
            {
                var xdoc = DataHelpers.JsonToXElement(str_json);

                // Items are read only when errorcode is "0"; a missing errorcode element throws
                // and leaves data empty.
                if (xdoc.Element("errorcode").Value == "0")
                {
                    var pr_node = xdoc.Element("result");
                    if (pr_node != null)
                    {
                        string title = "";
                        string url = "";
                        string ctime = "";
                        var posts = pr_node.Elements();

                        //获取资讯内容
                        foreach (var one_element in posts)
                        {
                            // The try inside the loop means a post with a bad ctime is skipped
                            // without ending the loop.
                            try
                            {
                                var ntit = one_element.Element("title");
                                var nurl = one_element.Element("url");
                                var nctime = one_element.Element("ctime");
                                // A post lacking any of these three elements is skipped.
                                if (ntit != null && nurl != null && nctime != null)
                                {
                                    title = ntit.Value;
                                    url = nurl.Value;
                                    ctime = nctime.Value;
                                }
                                else
                                {
                                    continue;
                                }
                                
                                DateTime data_time = Protocols.WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(ctime));
                                var data_item = new InfoReplyDataItem() { time = data_time, title = title, url = url };
                                data.Add(data_item);
                            }
                            catch (Exception)
                            {
                                //do nothing;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing;
            }
        }
        public InfoReplyData(List<InfoReplyDataItem> data)
        {
            this.data = data;
        }
    }
}
