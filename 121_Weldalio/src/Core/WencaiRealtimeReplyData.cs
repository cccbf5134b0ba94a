/*
 * Turns Wencai responses, JSON text converted to XML, into per-security field values and security
 * lists. WencaiRealtimeReplyData's constructors pass each non-bad V2 or V3 response to
 * LoadResponseV2 or LoadResponseV3, which call ParseFromString to read column headers and rows
 * into data and securities; when a response carries no rows, the requested codes are seeded with
 * bad values instead. sort orders that map and pages it into a SortedCollectionReplyData.
 * WencaiSelectedSecuritiesReplyData reads a selection result into a flat security list plus error
 * and chunk information.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 问财实时数据响应数据类
    /// </summary>
    public class WencaiRealtimeReplyData : ReplyData
    {
        /// <summary>
        /// Maps each security to its field values; a security known only from the request holds an
        /// empty dictionary or bad_value entries.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, FieldValue>> data { get; set; }

        /// <summary>
        /// Appended per parsed row and per seeded code, so it can hold duplicates, while data keeps
        /// only the last entry per security.
        /// </summary>
        public List<Security> securities = new List<Security>();

        /// <summary>
        /// Fields whose column is flagged "1" in the response's notcached list.
        /// </summary>
        public List<Field> notReplyedFields = new List<Field>();

        public WencaiRealtimeReplyData() { }

        /// <summary>
        /// requestSecurities makes every requested security appear in data even if no response
        /// mentioned it, with an empty dictionary. Statistics here cover bad responses too, unlike
        /// the single-response constructors.
        /// </summary>
        public WencaiRealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, List<Security> requestSecurities = null)
        {
            var beginDateTime = DateTime.Now;

            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var item in data_response_v2)
            {
                if (!(item.IsBad))
                {
                    LoadResponseV2(item);
                }
            }

            if (requestSecurities != null)
            {
                foreach (var security in requestSecurities)
                {
                    if (!data.ContainsKey(security))
                    {
                        data[security] = new Dictionary<Field, FieldValue>();
                    }
                }
            }

            AddStatisticInfo(data_response_v2, beginDateTime);
        }

        /// <summary>
        /// ParseFromString returns false when it stored rows, and this method then stops. When it
        /// returns true (no rows, or missing or mismatched columns), each code in the request's
        /// comma-separated codelist gets a dictionary with every parsed field set to bad_value.
        /// Needs a DataRequestV2 with codelist and market parameters; any exception is swallowed,
        /// leaving data as filled so far.
        /// </summary>
        private void LoadResponseV2(DataResponseV2 data_response_v2)
        {
            try
            {
                var bytes = data_response_v2.AsString();
                if (data_response_v2 == null) return;

                // When present, requestInfo is the Market that ParseFromString prefixes to each
                // row's code.
                var market = (Market)null;
                if (data_response_v2.requestInfo != null)
                {
                    market = (Market)data_response_v2.requestInfo;
                }

                var ifields = new List<IwencaiField>();
                var badData = !ParseFromString(bytes, market, ifields);
                if (badData) return;

                var q = data_response_v2.Request as DataRequestV2;
                if (!q.Parameters.ContainsKey("codelist")) return;

                var codelist = q.Parameters["codelist"].ToString().Split(',');
                var market_string = q.Parameters["market"].ToString();

                foreach (var code in codelist)
                {
                    var security = new Security(market_string, code);
                    var single_security_data = new Dictionary<Field, FieldValue>();
                    securities.Add(security);
                    data[security] = single_security_data;

                    foreach (var ifield in ifields)
                    {
                        single_security_data[ifield] = FieldValue.bad_value;
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        public WencaiRealtimeReplyData(DataResponseV2 data_response_v2)
        {
            var beginDateTime = DateTime.Now;

            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            if (!(data_response_v2.IsBad))
            {
                LoadResponseV2(data_response_v2);

                AddStatisticInfo(new List<DataResponseV2> { data_response_v2 }, beginDateTime);
            }
        }

        public WencaiRealtimeReplyData(DataResponseV3 data_response_v2)
        {
            var beginDateTime = DateTime.Now;

            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            if (!(data_response_v2.IsBad))
            {
                LoadResponseV3(data_response_v2);

                AddStatisticInfo(new List<DataResponseV3> { data_response_v2 }, beginDateTime);
            }
        }

        public WencaiRealtimeReplyData(IEnumerable<DataResponseV3> data_response_v2)
        {
            var beginDateTime = DateTime.Now;

            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var item in data_response_v2)
            {
                if (!(item.IsBad))
                {
                    LoadResponseV3(item);
                }
            }

            AddStatisticInfo(data_response_v2, beginDateTime);
        }


        /// <summary>
        /// Same flow as LoadResponseV2, but market and codelist come from a WencaiRealtimeInfo in
        /// requestInfo; without one, rows are parsed with no market prefix and no codes are seeded.
        /// </summary>
        private void LoadResponseV3(DataResponseV3 data_response_v3)
        {
            try
            {
                var bytes = data_response_v3.AsString();
                if (data_response_v3 == null) return;

                DataCenterExtension.WencaiRealtimeInfo requestInfo = null;
                if (data_response_v3.requestInfo != null)
                {
                    requestInfo = data_response_v3.requestInfo as DataCenterExtension.WencaiRealtimeInfo;
                }

                var ifields = new List<IwencaiField>();
                var badData = !ParseFromString(bytes, requestInfo == null ? null : (Market)requestInfo.market, ifields);
                if (badData) return;

                var q = data_response_v3.Request;

                if (requestInfo == null) return;

                var codelist = requestInfo.codelist;
                var market_string = requestInfo.market;

                foreach (var code in codelist)
                {
                    var security = new Security(market_string, code);
                    var single_security_data = new Dictionary<Field, FieldValue>();
                    securities.Add(security);
                    data[security] = single_security_data;

                    foreach (var ifield in ifields)
                    {
                        single_security_data[ifield] = FieldValue.bad_value;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Header arrays type, keyindex, timestamp, valueorder and notcached are read as string
        /// lists, a missing one as empty. Column 0 holds the security code; every other column
        /// becomes an IwencaiField in ifields, so ifields[k] describes row cell k + 1. Returns true
        /// when valueorder is empty or differs in length from type, or no rows exist; false once
        /// rows were stored.
        /// </summary>
        private bool ParseFromString(string value, Market market, List<IwencaiField> ifields)
        {
            var root = value.JsonToXElement();
            var types = root.Element("type")?.Elements().Select(item_xe => item_xe.Value).ToList();
            if (types == null) types = new List<string>();
            var indexes = root.Element("keyindex")?.Elements().Select(item_xe => item_xe.Value).ToList();
            if (indexes == null) indexes = new List<string>();
            var timestamps = root.Element("timestamp")?.Elements().Select(item_xe => item_xe.Value).ToList();
            if (timestamps == null) timestamps = new List<string>();

            var valueorders = root.Element("valueorder")?.Elements().Select(item_xe => item_xe.Value).ToList();
            if (valueorders == null) valueorders = new List<string>();

            var notcached = root.Element("notcached")?.Elements().Select(item_xe => item_xe.Value).ToList();
            if (notcached == null) notcached = new List<string>();

            //空查询
            if (valueorders.Count == 0 || valueorders.Count != types.Count)
            {
                return true;
            }
            for (var i = 0; i < valueorders.Count; i++)
            {
                var valueorder = valueorders[i];
                if (valueorder == "code") continue;

                // keyindex and timestamp have no entry for the code column, so column i reads
                // entry i - 1, while type is read at i. Example: valueorder [code, price, vol],
                // type [str, double, long], keyindex [1, 3] give price index 1 and type double,
                // vol index 3 and type long; a missing keyindex entry falls back to "2".
                var index = (i > indexes.Count || i == 0) ? "2" : indexes[i - 1];
                var timestamp = (i > timestamps.Count || i == 0) ? "" : timestamps[i - 1];
                var type = (i >= types.Count || i == 0) ? "" : types[i];

                var ifield = IwencaiField.from_ui_text(valueorder);
                int indexv = 2;
                // When the index text is not an integer, the field keeps the index from_ui_text
                // gave it.
                if (int.TryParse(index, out indexv))
                    ifield.index = indexv;
                ifield.timestamp = timestamp;
                ifield.type = type;
                ifields.Add(ifield);
                // notcached is indexed by column position, code column included.
                if (i < notcached.Count)
                {
                    if (notcached[i] == "1")
                    {
                        notReplyedFields.Add(ifield);
                    }
                }
            }
            
            var codevalues = root.Element("codevalue")?.Elements().ToList() ?? new List<XElement>();
            foreach (var codevalue in codevalues)
            {
                var seq = 0;
                var item_dictionary = new Dictionary<Field, FieldValue>();
                foreach (var item_xe in codevalue.Elements())
                {
                    var cell_text = item_xe.Value;
                    // The cell type is read at the column position, which lines up with
                    // ifields[seq - 1] for the field.
                    var cell_type = types[seq];

                    if (seq == 0)
                    {
                        // With a market, its text is prefixed to the code before
                        // Security.FromString; a repeated code replaces the earlier row in data.
                        var row_security = market == null ? Security.FromString(cell_text) : Security.FromString($"{market.ToString()}{cell_text}");
                        securities.Add(row_security);
                        data[row_security] = item_dictionary;
                        seq += 1;
                        continue;
                    }

                    // "-" marks a missing value and is stored as bad_value.
                    if (cell_text == "-")
                    {
                        item_dictionary[ifields[seq - 1]] = FieldValue.bad_value;
                    }
                    else if (cell_type == "double" || cell_type == "DOUBLE")
                    {
                        var double_value = 0.0;
                        // An unparseable double leaves the field absent from the row instead of
                        // marking it bad.
                        if (double.TryParse(cell_text, out double_value))
                        {
                            item_dictionary[ifields[seq - 1]] = new FieldValue(double_value);
                        }
                    }
                    else if (cell_type == "long" || cell_type == "LONG")
                    {
                        var long_value = (long)0;
                        // Long columns accept decimal text by truncation, so "12.7" becomes 12;
                        // text that is no number at all becomes 0.
                        if (!long.TryParse(cell_text, out long_value))
                        {
                            var double_v = 0.0;
                            double.TryParse(cell_text, out double_v);
                            long_value = (long)double_v;
                        }
                        item_dictionary[ifields[seq - 1]] = new FieldValue(long_value);
                    }
                    else
                    {
                        // Every other column type is kept as text.
                        item_dictionary[ifields[seq - 1]] = new FieldValue(cell_text);
                    }
                    seq += 1;
                }
            }
            return codevalues.Count() == 0;
        }


        /// <summary>
        /// Orders the whole map by args.sort_by, using the key built below, then returns one page
        /// of securities.
        /// </summary>
        public SortedCollectionReplyData sort(SortArgs args)
        {
            var res = new List<Security>();
    
            var fd = args.sort_by as IwencaiField;
            var swap_key =
                 (System.Func<KeyValuePair<Security, Dictionary<Field, FieldValue>>, FieldValue>)
                 ((v) =>
                 {
                     // Sorting by full_code uses the security's code text.
                     if (args.sort_by.Equals(QuoteFields.full_code))
                     {
                         return new FieldValue(FieldDataType.String, v.Key.Code.ToString());
                     }

                     var res = FieldValue.bad_value;
                     v.Value.TryGetValue(args.sort_by, out res);

                     // In descending order bad values map to min_value so they sink to the end.
                     if (res.IsBad && args.order == SortOrder.Desc)
                     {
                         return FieldValue.min_value;
                     }

                     // For the "股票分类标记" field every non-bad value is replaced by the security
                     // code, so those rows order by code.
                     if (fd.DisplayName.Equals("股票分类标记") && !res.IsBad)
                     {
                         return new FieldValue(FieldDataType.String,v.Key.Code.ToString());
                     }
                     else
                         return res;
                 }
                 );

            var ordered = (args.order == SortOrder.Asc ? data.OrderBy(swap_key).ToList() : data.OrderByDescending(swap_key).ToList());

            // Takes up to count securities from position begin. Example: 10 securities, begin 8,
            // count 5 give positions 8 and 9; begin 10 or more gives none. The total handed on is
            // args.count, not the number returned.
            int sub_count = ordered.Count - args.begin;
            if (sub_count > 0)
            {
                var range = ordered.GetRange(args.begin, Math.Min(sub_count, Math.Min(args.count, ordered.Count)));

                foreach (var i in range)
                {
                    res.Add(i.Key);
                }
            }

            return new SortedCollectionReplyData(res, args.count);
        }

    }



    /// <summary>
    /// 问财选股/选板块回复数据类
    /// </summary>
    public class WencaiSelectedSecuritiesReplyData : ReplyData
    {
        public List<Security> data { get; private set; }
        public string errorcode;
        public string errormsg;
        public List<string> chunks_info { get; private set; }

        /// <summary>
        /// Reads errorcode and errormsg, then every result/item as a market plus comma-separated
        /// codelist, empty entries dropped, giving one Security per code in item order; chunks_info
        /// keeps each chunks_info/item text. A missing errorcode or errormsg element throws, since
        /// Value is read from the selected element directly.
        /// </summary>
        public WencaiSelectedSecuritiesReplyData(DataResponseV2 data_response)
        {
            var beginDateTime = DateTime.Now;

            var root_element = data_response.AsString().JsonToXElement();
            errorcode = root_element.XPathSelectElement("errorcode").Value;
            errormsg = root_element.XPathSelectElement("errormsg").Value;
            var securities = new List<Security>();
            foreach (var item_xe in root_element.XPathSelectElements("result/item"))
            {
                var market = Market.Parse(item_xe.Element("market").Value);
                var codelist = item_xe.Element("codelist").Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(code => new Security(market, code));
                securities.AddRange(codelist);
            }
            data = securities;
            var chunks_info_values = root_element.XPathSelectElements("chunks_info/item");
            chunks_info = chunks_info_values.Select(node => node.Value).ToList();
            AddStatisticInfo(new List<DataResponseV2> { data_response }, beginDateTime);
        }

        /// <summary>
        /// Stores the given lists and strings as they are, without copying.
        /// </summary>
        public WencaiSelectedSecuritiesReplyData(List<Security> data, string errorcode, string errormsg, List<string> chunks_info)
        {
            this.data = data;
            this.errorcode = errorcode;
            this.errormsg = errormsg;
            this.chunks_info = chunks_info;
        }
        
    }
}
