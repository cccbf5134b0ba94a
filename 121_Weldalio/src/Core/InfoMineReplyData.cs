/*
 * Builds a list of news items, each with a time, title and URL, from one version-2 response.
 * Depending on the response kind it parses either XML text or a table file. The XML path fills
 * URLs from the template of a node in DataCenterExtension.info_tree, while the file path leaves
 * them empty. When the response is neither kind, data stays null, though statistics are still
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Weldalio.Core.Protocols;
using System.Collections.Concurrent;
using Weldalio.Util;

namespace Weldalio.Core
{
    /// <summary>
    /// 资讯挖掘
    /// </summary>
    public class InfoMineReplyData : ReplyData
    {
        public List<InfoMineReplyDataItem> data { get; private set; }

        public InfoMineReplyData(DataResponseV2 data_response)
        {
            var dtStart = DateTime.Now;
            if (data_response.IsString)
            {
                ParseFromString(data_response);
            }
            else if (data_response.IsHxFile)
            {
                ParseFromGarvitiaFile(data_response);
            }
            AddStatisticInfo(new List<DataResponseV2>() { data_response }, dtStart);
        }

        public void ParseFromGarvitiaFile(DataResponseV2 data_response)
        {
            List<InfoMineReplyDataItem> items = new List<InfoMineReplyDataItem>();

            foreach (DataRow row in data_response.AsMergedSingleDataTable().Rows)
            {
                // Field_1 is unboxed directly to Int32 as a Unix timestamp, so a missing, null or
                // differently typed value throws out of this method.
                DateTime time = WeldalioHelper.UnixTimeStampToDateTime((Int32)row["Field_1"]);

                string title = string.Empty;
                // Errors reading the title are swallowed and leave the empty string. A value that
                // is not a string becomes null through the as cast.
                try
                {
                    title = row["Field_3520"] as string;
                }
                catch
                {
                }

                InfoMineReplyDataItem item = new InfoMineReplyDataItem()
                {
                    time = time,
                    title = title,
                    url = string.Empty
                };

                items.Add(item);
            }

            data = items;
        }

        public void ParseFromString(DataResponseV2 data_response)
        {
            List<InfoMineReplyDataItem> items = new List<InfoMineReplyDataItem>();

            // XML 1.0 does not allow the \x0001 control character, so every occurrence is removed
            // before XElement.Parse.
            string str_xml = data_response.AsString().Replace("\x0001", "");
            XElement xml_root = XElement.Parse(str_xml);
            IEnumerable<XElement> dataNodes = xml_root.XPathSelectElements("dataset/data");

            int info_id = Convert.ToInt32(xml_root.XPathSelectElement("/dataset").Attribute("infoid").Value);
            InfoTree tree = DataCenterExtension.info_tree;
            info_id = 2054;
            // GetTreeNode returns null for an unknown ID. Reading Url from it below would then
            // throw, and nothing in this method catches that.
            InfoTreeNode treeNode = tree.GetTreeNode(info_id);


            foreach (var dataNode in dataNodes)
            {
                string title = dataNode.Element("title").Value;
                string time = dataNode.Element("time").Value;
                string id = dataNode.Element("id").Value;

                DateTime date = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(time));

                string url_real = string.Empty;
                // The longer pattern is checked first so it is not handled by the shorter one. For
                // a date of 20240105 both give "06/20240105".
                if (treeNode.Url.Contains("%6/%3/%2"))
                {
                    url_real = treeNode.Url.Replace("%6/%3/%2", "06/" + date.ToString("yyyyMMdd"));
                }
                else if (treeNode.Url.Contains("%6/%3"))
                {
                    url_real = treeNode.Url.Replace("%6/%3", "06/" + date.ToString("yyyyMMdd"));
                }

                url_real = url_real.Replace("{guid}", id);

                InfoMineReplyDataItem item = new InfoMineReplyDataItem()
                {
                    time = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(time)),
                    title = title,
                    url = url_real
                };

                items.Add(item); ;
            }

            data = items;
        }
        /// <summary>
        /// Keeps the caller's list itself and records no statistics.
        /// </summary>
        public InfoMineReplyData(List<InfoMineReplyDataItem> data)
        {
            this.data = data;
        }
    }

    public class InfoMineReplyDataItem
    {
        public DateTime time { get; set; }
        public string title { get; set; }
        public string url { get; set; }
        public InfoMineReplyDataItem()
        {
        }
    }
}
