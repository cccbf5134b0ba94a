/*
 * Parses wencai query replies into a per-security map of typed field values. The replies are JSON
 * text, converted to XML before reading. Alongside the map it keeps the securities in the order
 * they were added and the fields the server marked as not cached. DataResponseV2 carries the
 * market and code list in request parameters, while DataResponseV3 carries them in its request
 * info. Both loaders call ParseFromString, and when it stores no rows they list the requested
 * codes with bad_value for every parsed field. sort orders the map by one field and returns a page
 * of securities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class WencaiRealtimeReplyData : ReplyData
    {
        /// <summary>
        /// Lists securities in the order added. A code named by several responses or by the
        /// placeholder pass can appear more than once, while data keeps the last map stored for it.
        /// </summary>
        public List<Security> securities = new List<Security>();
        /// <summary>
        /// Stays null with the parameterless constructor; every other constructor starts it empty.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, FieldValue>> data { get; set; }
        /// <summary>
        /// Fields whose notcached flag is "1" in a parsed reply.
        /// </summary>
        public List<Field> notReplyedFields = new List<Field>();

        public WencaiRealtimeReplyData()
        {
        }

        public WencaiRealtimeReplyData(IEnumerable<Weldalio.Core.Protocols.DataResponseV2> data_response_v2)
        {
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var response in data_response_v2)
            {
                if (!response.IsBad)
                {
                    LoadResponseV2(response);
                }
            }
        }
        /// <summary>
        /// Any exception while loading is swallowed, so a bad payload leaves data with whatever was
        /// added before the failure.
        /// </summary>
        void LoadResponseV2(DataResponseV2 data_response_v2)
        {
            try
            {
                string jsonString = data_response_v2.AsString();

                if (data_response_v2 != null)
                {
                    Market market = null;

                    if (data_response_v2.requestInfo != null)
                    {
                        // The request info, when present, is taken as the Market that prefixes
                        // each returned code.
                        market = (Market)data_response_v2.requestInfo;
                    }
                    var ifields = new List<IwencaiField>();
                    // True means no value rows were stored. The codes in the comma-separated
                    // codelist parameter are then listed with bad_value for each parsed field; for
                    // example, "600000,600001" gives two securities.
                    if (ParseFromString(jsonString, market, ifields))
                    {
                        var request = data_response_v2.Request as DataRequestV2;
                        if (request.ParameterDictionary.ContainsKey("codelist"))
                        {
                            var codelist = request.ParameterDictionary["codelist"].Split(',');
                            var market_str = request.ParameterDictionary["market"];
                            foreach (var str in codelist)
                            {
                                var security = new Security(market_str, str);

                                var fieldvalues = new Dictionary<Field, FieldValue>();
                                securities.Add(security);
                                data[security] = fieldvalues;
                                foreach (var ifield in ifields)
                                {
                                    fieldvalues[ifield] = FieldValue.bad_value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        public WencaiRealtimeReplyData(DataResponseV2 data_response_v2)
        {
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            // A bad response leaves data empty.
            if (data_response_v2.IsBad)
            {
                return;
            }
            LoadResponseV2(data_response_v2);
        }

        public WencaiRealtimeReplyData(DataResponseV3 data_response_v2)
        {
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            if (data_response_v2.IsBad)
            {
                return;
            }
            LoadResponseV3(data_response_v2);
        }
        public WencaiRealtimeReplyData(IEnumerable<DataResponseV3> data_response_v2)
        {
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var response in data_response_v2)
            {
                if (!response.IsBad)
                {
                    LoadResponseV3(response);
                }
            }
        }
        /// <summary>
        /// Works like the V2 loader, but market and code list come from WencaiRealtimeInfo. Request
        /// info of any other type counts as absent, which also skips the placeholder pass.
        /// </summary>
        void LoadResponseV3(DataResponseV3 data_response_v3)
        {

            try
            {
                string jsonString = data_response_v3.AsString();

                if (data_response_v3 != null)
                {
                    DataCenterExtension.WencaiRealtimeInfo wencaiRealtimeInfo = null;

                    if (data_response_v3.requestInfo != null)
                    {
                        wencaiRealtimeInfo = data_response_v3.requestInfo as DataCenterExtension.WencaiRealtimeInfo;
                    }
                    var ifields = new List<IwencaiField>();
                    // A missing request info parses the response without a market.
                    if (ParseFromString(jsonString, wencaiRealtimeInfo?.market, ifields))
                    {
                        var request = data_response_v3.Request;
                        if (wencaiRealtimeInfo != null)
                        {
                            var market_str = wencaiRealtimeInfo.market;
                            foreach (var str in wencaiRealtimeInfo.codelist)
                            {
                                var security = new Security(market_str, str);

                                var fieldvalues = new Dictionary<Field, FieldValue>();
                                securities.Add(security);
                                data[security] = fieldvalues;
                                foreach (var ifield in ifields)
                                {
                                    fieldvalues[ifield] = FieldValue.bad_value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the type, keyindex, timestamp, valueorder and notcached arrays, treating a missing
        /// one as empty. It builds one IwencaiField per valueorder entry other than code, then
        /// stores each codevalue row in data and securities. It returns true when no row was found.
        /// </summary>
        private bool ParseFromString(String jsonValue, Market market, List<IwencaiField> ifields)
        {
            XElement root = DataHelpers.JsonToXElement(jsonValue);

            List<string> types = root.Element("type")?.Elements().Select(item_xe => item_xe.Value).ToList();

            if (types == null)
            {
                types = new List<string>();
            }
            List<string> keyindex = root.Element("keyindex")?.Elements().Select(item_xe => item_xe.Value).ToList();

            if (keyindex == null)
            {
                keyindex = new List<string>();
            }
            List<string> timestamp = root.Element("timestamp")?.Elements().Select(item_xe => item_xe.Value).ToList();

            if (timestamp == null)
            {
                timestamp = new List<string>();
            }
            List<string> valueorder = root.Element("valueorder")?.Elements().Select(item_xe => item_xe.Value).ToList();

            if (valueorder == null)
            {
                valueorder = new List<string>();
            }
            List<string> notcached = root.Element("notcached")?.Elements().Select(item_xe => item_xe.Value).ToList();

            if (notcached == null)
            {
                notcached = new List<string>();
            }

            // With no column order, or one whose length differs from types, nothing can be
            // aligned, so it reports an empty result without adding fields.
            if (valueorder.Count == 0 || valueorder.Count != types.Count)
            {
                return true;
            }

            List<XElement> codevalues;

            for (int i = 0; i < valueorder.Count; i++)
            {
                string fieldName = valueorder[i];

                if (fieldName == "code")
                {
                    continue;
                }

                // parse field type timestamp

                string idx_str = i <= keyindex.Count && i > 0 ? keyindex[i - 1] : "2";

                string timestamp_0 = i <= timestamp.Count && i > 0 ? timestamp[i - 1] : "";

                // types and notcached are indexed by i itself, code column included.
                string type_str = i < types.Count ? types[i] : "";

                var ifield = IwencaiField.from_ui_text(fieldName);
                var index = 2;
                if (int.TryParse(idx_str, out index))
                {
                    ifield.index = index;
                }
                ifield.timestamp = timestamp_0;
                ifield.type = type_str;
                ifields.Add(ifield);


                if (i < notcached.Count && notcached[i] == "1")
                {
                    notReplyedFields.Add(ifield);
                }
            }


            // Each row's first element is the code, prefixed with the market when one is given.
            // Element k after it fills ifields[k-1] using types[k], which lines up only while code
            // is the first valueorder entry.
            codevalues = root.Element("codevalue")?.Elements().ToList() ?? new List<XElement>();

            foreach (var codevalue_xe in codevalues)
            {
                int index = 0;

                Security sec;
                var fieldValues = new Dictionary<Field, FieldValue>();

                foreach (XElement value_xe in codevalue_xe.Elements())
                {
                    string value = value_xe.Value;
                    string type = types[index];

                    if (index == 0)
                    {
                        if (market == null)
                        {
                            sec = Security.FromString(value);
                        }
                        else
                        {
                            sec = Security.FromString(market.ToString() + value.ToString());
                        }
                        securities.Add(sec);
                        // The map is registered before its values are filled, so the row's later
                        // elements land in data directly.
                        data[sec] = fieldValues;
                        index++;
                    }
                    else
                    {
                        // "-" marks a missing value.
                        if (value == "-")
                        {
                            fieldValues[ifields[index - 1]] = FieldValue.bad_value;
                        }
                        else if (type == "double" || type == "DOUBLE")
                        {
                            Double d = 0.0;
                            // An unparsable double leaves the field out of the map.
                            if (Double.TryParse(value, out d))
                            {
                                fieldValues[ifields[index - 1]] = new FieldValue(d);
                            }
                        }
                        else if (type == "long" || type == "LONG")
                        {
                            long l = 0;
                            // A long that fails to parse goes through double and is truncated, so
                            // "12.7" becomes 12. Text that is neither becomes 0.
                            if (!long.TryParse(value, out l))
                            {
                                Double d = 0;
                                Double.TryParse(value, out d);
                                l = (long)d;
                            }
                            fieldValues[ifields[index - 1]] = new FieldValue(l);
                        }
                        else
                        {
                            // Any other type is kept as text.
                            fieldValues[ifields[index - 1]] = new FieldValue(value);
                        }
                        index++;
                    }
                }
            }
            return codevalues.Count() == 0;
        }

        /// <summary>
        /// Orders data by args.sort_by in the requested direction and returns the securities from
        /// position args.begin, at most args.count of them.
        /// </summary>
        public SortedCollectionReplyData sort(SortArgs args)
        {
            List<Security> l = new List<Security>();

            IwencaiField i = args.sort_by as IwencaiField;

            var sort = new Func<KeyValuePair<Security, Dictionary<Field, FieldValue>>, FieldValue>(
                v =>
                {
                    // Sorting by full_code compares code text.
                    if (args.sort_by.Equals(QuoteFields.full_code))
                        return new FieldValue(FieldDataType.Text, v.Key.Code.ToString());
                    FieldValue res = FieldValue.bad_value;
                    v.Value.TryGetValue(args.sort_by, out res);
                    // In descending order, bad values sort as min_value so they fall to the end.
                    if (res.IsBad && args.order == SortOrder.Descending)
                    {
                        return FieldValue.min_value;
                    }
                    // For the field with this display name, any good value is replaced by the code
                    // text, so those rows sort by code.
                    if (i.DisplayName.Equals("股票分类标记") && !res.IsBad)
                    {
                        return new FieldValue(FieldDataType.Text, v.Key.Code.ToString());
                    }
                    return res;
                }
            );

            var sorted_datas = (args.order == SortOrder.Ascending ? data.OrderBy(sort) : data.OrderByDescending(sort)).ToList();

            // The page is clipped to what is left after begin. With 10 entries, begin 8 and count
            // 5, rangeCount is 2, so entries 8 and 9 are returned; a begin at or past the end
            // gives an empty list.
            var rangeCount = sorted_datas.Count - args.begin;
            if (rangeCount > 0)
            {
                foreach (var datum in sorted_datas.GetRange(args.begin, Math.Min(rangeCount, Math.Min(args.count, sorted_datas.Count))))
                {
                    l.Add(datum.Key);
                }
            }

            return new SortedCollectionReplyData(l, args.count);
        }
    }
}
