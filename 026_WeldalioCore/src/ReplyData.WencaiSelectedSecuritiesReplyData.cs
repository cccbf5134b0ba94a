/*
 * Reads a JSON response, after converting it to XML, into errorcode, errormsg, a flat list of
 * securities and a list of chunks_info strings. Each result item supplies one market and a
 * comma-separated list of codes. The second constructor stores parts that are already built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class WencaiSelectedSecuritiesReplyData : ReplyData
    {
        public string errorcode;
        public string errormsg;
        public WencaiSelectedSecuritiesReplyData(DataResponseV2 data_response)
        {
            var xml_node = DataHelpers.JsonToXElement(data_response.AsString());
            // A missing errorcode or errormsg element throws, and nothing here catches it.
            errorcode = xml_node.XPathSelectElement("errorcode").Value;
            errormsg = xml_node.XPathSelectElement("errormsg").Value;

            var list = new List<Security>();
            foreach (var node in xml_node.XPathSelectElements("result/item"))
            {
                var market = Market.Parse(node.Element("market").Value);
                // Empty entries are dropped, so "A,,B," gives two securities, both in that item's
                // market.
                var securities = node.Element("codelist").Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(code => new Security(market, code));
                list.AddRange(securities);
            }
            data = list;

            var chunks_info_elements = xml_node.XPathSelectElements("chunks_info/item");
            this.chunks_info = chunks_info_elements.Select(node => node.Value).ToList();
        }

        public List<Security> data { get; private set; }

        public List<string> chunks_info { get; private set; }
        public WencaiSelectedSecuritiesReplyData(List<Security> data, string errorcode, string errormsg, List<string> chunks_info)
        {
            this.data = data;
            this.errorcode = errorcode;
            this.errormsg = errormsg;
            this.chunks_info = chunks_info;
        }
    }
}
