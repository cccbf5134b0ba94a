/*
 * Builds a security-to-fields table from a JSON table reply and can return a sorted, paged slice
 * of its securities. Each response constructor converts the reply text with ParseDataJson, which
 * reads a header of column descriptors and then one row per security, with column 0 holding the
 * code. When parsing reports no rows, the constructors add placeholder entries, every field set to
 * bad_value, for the codes named in the request parameters or in a WencaiRealtimeInfo. An
 * exception inside one response is swallowed, keeping whatever was filled before it. sort then
 * orders data by one field and pages the result by begin and count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.V3;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using App.Text;

namespace Weldalio.Core
{
    public class WencaiRealtimeReplyData : ReplyData
    {
        /// <summary>
        /// Leaves data null; a caller must assign it before calling sort.
        /// </summary>
        public WencaiRealtimeReplyData()
        {

        }
        /// <summary>
        /// Parsed rows and placeholders are both appended here, so a code can appear more than once
        /// across responses.
        /// </summary>
        public List<Security> securities = new List<Security>();
        /// <summary>
        /// Fields whose type entry in the header matches a marker text; filled by ParseDataJson.
        /// </summary>
        public List<Field> notReplyedFields = new List<Field>();

        /// <summary>
        /// Old data response syntax.
        /// </summary>
        /// <param name="data_response_v2"></param>
        public WencaiRealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, List<Security> requestSecurities = null)
        {
            DateTime start = DateTime.Now;
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var rspV2 in data_response_v2)
            {
                // Bad responses add nothing to data but are still passed to AddStatisticInfo
                // below.
                if (rspV2.IsBad)
                {
                    continue;
                }
                try
                {
                    var dataJson = rspV2.AsString();
                    if (rspV2 != null)
                    {
                        Market market = null;
                        if (rspV2.requestInfo != null)
                        {
                            // requestInfo must be a Market here; any other type throws, and the
                            // catch skips the rest of this response.
                            market = (Market)rspV2.requestInfo;
                        }


                        List<IwencaiField> fields = new List<IwencaiField>();
                        var parsed = this.ParseDataJson(dataJson, market, fields);
                        // ParseDataJson returns true only when the header is unusable or the reply
                        // has no rows, so placeholders are built only for responses that gave no
                        // data.
                        if (parsed)
                        {
                            var rspv2_request = rspV2.Request as DataRequestV2;
                            // Codes come from a comma-separated request parameter, and the market
                            // is parsed again from another parameter, replacing the one from
                            // requestInfo. Each code gets a fresh dictionary with every parsed
                            // field set to bad_value; assigning by key replaces any earlier entry
                            // for that security.
                            if (rspv2_request.Parameters.ContainsKey(StringTable.GetString444()))
                            {
                                var parameterCodeList = rspv2_request.Parameters[StringTable.GetString444()].ToString();
                                var codeList = parameterCodeList.Split(new char[] { ',' });
                                var marketStr = rspv2_request.Parameters[StringTable.Text81()].ToString();
                                market = Market.Parse(marketStr);

                                foreach (var code in codeList)
                                {
                                    Security security = Security.FromString(market, code);
                                    Dictionary<Field, FieldValue> dataRepays = new Dictionary<Field, FieldValue>();
                                    securities.Add(security);
                                    data[security] = dataRepays;
                                    foreach (var field in fields)
                                    {
                                        dataRepays[field] = FieldValue.bad_value;
                                    }

                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                }
            }
            // Requested securities still missing after all responses get an empty dictionary, so
            // every requested security is a key of data; they are not appended to securities.
            if (requestSecurities != null)
            {
                foreach (var sec in requestSecurities)
                {
                    if (!this.data.ContainsKey(sec))
                    {
                        this.data[sec] = new Dictionary<Field, FieldValue>();
                    }
                }
            }

            this.AddStatisticInfo(data_response_v2, start);


        }


        /// <summary>
        /// Single-response form of the constructor above, without the requestSecurities fallback; a
        /// bad response returns with data empty and no statistics.
        /// </summary>
        public WencaiRealtimeReplyData(DataResponseV2 data_response_v2)
        {
            DateTime start = DateTime.Now;
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            if (data_response_v2.IsBad)
            {
                return;
            }
            try
            {
                var dataJson = data_response_v2.AsString();
                if (data_response_v2 != null)
                {
                    Market market = null;
                    if (data_response_v2.requestInfo != null)
                    {
                        market = (Market)data_response_v2.requestInfo;
                    }


                    List<IwencaiField> fields = new List<IwencaiField>();
                    var parsed = this.ParseDataJson(dataJson, market, fields);
                    if (parsed)
                    {
                        var rspv2_request = data_response_v2.Request as DataRequestV2;
                        if (rspv2_request.Parameters.ContainsKey(StringTable.GetString444()))
                        {
                            var parameterCodeList = rspv2_request.Parameters[StringTable.GetString444()].ToString();
                            var codeList = parameterCodeList.Split(new char[] { ',' });
                            var marketStr = rspv2_request.Parameters[StringTable.Text81()].ToString();
                            market = Market.Parse(marketStr);

                            foreach (var code in codeList)
                            {
                                Security security = Security.FromString(market, code);
                                Dictionary<Field, FieldValue> dataRepays = new Dictionary<Field, FieldValue>();
                                securities.Add(security);
                                data[security] = dataRepays;
                                foreach (var field in fields)
                                {
                                    dataRepays[field] = FieldValue.bad_value;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            this.AddStatisticInfo(new List<DataResponseV2>() { data_response_v2 }, start);


        }

        /// <summary>
        /// new data response syntax
        /// </summary>
        /// <param name="data_response_v2"></param>
        public WencaiRealtimeReplyData(DataResponseV3 data_response_v2)
        {
            DateTime start = DateTime.Now;
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            if (data_response_v2.IsBad)
            {
                return;
            }
            try
            {
                var dataJson = data_response_v2.AsString();

                if (data_response_v2 != null)
                {
                    DataCenterExtension.WencaiRealtimeInfo marketInfo = null;
                    if (data_response_v2.requestInfo != null)
                    {
                        marketInfo = data_response_v2.requestInfo as DataCenterExtension.WencaiRealtimeInfo;
                    }


                    List<IwencaiField> fields = new List<IwencaiField>();
                    // A missing WencaiRealtimeInfo passes a null market, so row codes are parsed
                    // without a market prefix.
                    var parsed = this.ParseDataJson(dataJson, marketInfo == null ? null : (Market)marketInfo.market, fields);
                    if (parsed)
                    {
                        var rspv2_request = data_response_v2.Request as DataRequestV3;
                        if (marketInfo != null)
                        {

                            var marketStr = marketInfo.market;
                            Market market = Market.Parse(marketStr);

                            foreach (var code in marketInfo.codelist)
                            {
                                Security security = Security.FromString(market, code);
                                Dictionary<Field, FieldValue> dataRepays = new Dictionary<Field, FieldValue>();
                                securities.Add(security);
                                data[security] = dataRepays;
                                foreach (var field in fields)
                                {
                                    dataRepays[field] = FieldValue.bad_value;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            this.AddStatisticInfo(new List<DataResponseV3>() { data_response_v2 }, start);


        }

        /// <summary>
        /// new data response syntax
        /// </summary>
        /// <param name="data_response_v2"></param>
        public WencaiRealtimeReplyData(IEnumerable<DataResponseV3> data_response_v2)
        {
            DateTime start = DateTime.Now;
            data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var rspV2 in data_response_v2)
            {
                if (rspV2.IsBad)
                {
                    continue;
                }
                try
                {
                    var dataJson = rspV2.AsString();
                    if (rspV2 != null)
                    {
                        DataCenterExtension.WencaiRealtimeInfo marketInfo = null;
                        if (rspV2.requestInfo != null)
                        {
                            marketInfo = rspV2.requestInfo as DataCenterExtension.WencaiRealtimeInfo;
                        }


                        List<IwencaiField> fields = new List<IwencaiField>();
                        var parsed = this.ParseDataJson(dataJson, marketInfo == null ? null : (Market)marketInfo.market, fields);
                        if (parsed && marketInfo != null)
                        {
                            var marketStr = marketInfo.market;
                            Market market = Market.Parse(marketStr);

                            foreach (var code in marketInfo.codelist)
                            {
                                Security security = Security.FromString(market, code);
                                Dictionary<Field, FieldValue> dataRepays = new Dictionary<Field, FieldValue>();
                                securities.Add(security);
                                data[security] = dataRepays;
                                foreach (var field in fields)
                                {
                                    dataRepays[field] = FieldValue.bad_value;
                                }

                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                }
            }
            this.AddStatisticInfo(data_response_v2, start);


        }

        /// <summary>
        /// 转化数据
        /// </summary>
        /// <param name="dataObj"></param>
        /// <param name="market"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private bool ParseDataJson(string dataObj, Market market, List<IwencaiField> fields)
        {
            System.Xml.Linq.XElement solidFile = DataHelpers.JsonToXElement(dataObj);
            // Each header list is the text of the children of one named element, and a missing
            // element gives an empty list. indexes names the columns and fieldsTexts gives each
            // column's value type, one entry per column.
            List<string> fieldsTexts = solidFile.Element(StringTable.CachedString941())?.Elements().Select(data0 => data0.Value).ToList() ?? new List<string>();
            List<string> action_options = solidFile.Element(StringTable.CachedString942())?.Elements().Select(data0 => data0.Value).ToList() ?? new List<string>();
            List<string> types_unusefull = solidFile.Element(StringTable.Text363())?.Elements().Select(data0 => data0.Value).ToList() ?? new List<string>();
            List<string> indexes = solidFile.Element(StringTable.CachedString943())?.Elements().Select(data0 => data0.Value).ToList() ?? new List<string>();
            List<string> types = solidFile.Element(StringTable.CachedString944())?.Elements().Select(data0 => data0.Value).ToList() ?? new List<string>();

            // Without column names, or when names and types differ in count, nothing is parsed and
            // true is returned, so the caller falls back to placeholders.
            if (indexes == null || indexes.Count == 0 || indexes.Count != fieldsTexts.Count)
            {
                return true;
            }


            for (int i = 0; i < indexes.Count; i++)
            {
                string action_option = indexes[i];
                // Skipped entries add no field. The row loop stores column j under fields[j - 1],
                // so columns line up only when the skipped entry is the first one, column 0, which
                // holds the code.
                if (action_option == StringTable.Text80())
                {
                    continue;
                }

                // action_options and types_unusefull have no entry for column 0, so column i reads
                // position i - 1, while fieldsTexts is read at i. Example: indexes [m, A, B] with
                // m skipped gives A option[0], unusefull[0], fieldsTexts[1] and B option[1],
                // unusefull[1], fieldsTexts[2]; positions past the end fall back to defaults.
                var sortIndex_ = (i > action_options.Count || i <= 0) ? StringTable.CachedString945() : action_options[i - 1];
                var type = (i > types_unusefull.Count || i <= 0) ? StringTable.Text64() : types_unusefull[i - 1];
                var sortType_ = (i >= fieldsTexts.Count || i <= 0) ? StringTable.Text64() : fieldsTexts[i];

                var fieldNameValueObj = IwencaiField.from_ui_text(action_option);

                int sortIndex;
                // When the option text is not an integer, index keeps whatever from_ui_text set.
                if (int.TryParse(sortIndex_, out sortIndex))
                {
                    fieldNameValueObj.index = sortIndex;
                }
                fieldNameValueObj.timestamp = type;
                fieldNameValueObj.type = sortType_;

                fields.Add(fieldNameValueObj);
                // types is read at the column position i, like fieldsTexts; a shorter list simply
                // leaves later fields out of notReplyedFields.
                if (i < types.Count)
                {
                    if (types[i] == StringTable.Text133())
                    {
                        notReplyedFields.Add(fieldNameValueObj);
                    }
                }
            }

            var rowsData = solidFile.Element(StringTable.CachedString946())?.Elements();
            foreach (var item in rowsData)
            {
                int j = 0;
                Security stock;
                Dictionary<Field, FieldValue> dataRepays = new Dictionary<Field, FieldValue>();
                foreach (var item2 in item.Elements())
                {
                    var cell = item2.Value;
                    var sortType_ = fieldsTexts[j];
                    // Column 0 is the code, prefixed by the market's text when a market is given.
                    // The row dictionary is stored in data at once and filled by the later
                    // columns.
                    if (j == 0)
                    {
                        if (market == null)
                        {
                            stock = Security.FromString(cell);
                        }
                        else
                        {
                            stock = Security.FromString(market.ToString() + cell);
                        }
                        securities.Add(stock);
                        data[stock] = dataRepays;
                        j++;
                        continue;
                    }
                    // A cell equal to the empty marker becomes bad_value whatever the column type.
                    if (cell == StringTable.Text43())
                    {
                        dataRepays[fields[j - 1]] = FieldValue.bad_value;
                    }
                    else if (sortType_ == StringTable.CachedString947() || sortType_ == StringTable.CachedString948())
                    {
                        double cellNumber;
                        // An unparseable cell of the first two types adds no entry at all, so the
                        // field is absent for that security.
                        if (double.TryParse(cell, out cellNumber))
                        {
                            dataRepays[fields[j - 1]] = new FieldValue(cellNumber);
                        }

                    }
                    else if (sortType_ == StringTable.CachedString949() || sortType_ == StringTable.CachedString950())
                    {
                        long cellNumber;
                        // Integer types fall back to a double parse truncated toward zero, so
                        // "12.7" gives 12 and "-3.9" gives -3; if both parses fail the value is 0.
                        if (!long.TryParse(cell, out cellNumber))
                        {
                            double cellNumberDouble;
                            double.TryParse(cell, out cellNumberDouble);
                            cellNumber = (long)(cellNumberDouble);
                        }
                        dataRepays[fields[j - 1]] = new FieldValue(cellNumber);
                    }
                    else
                    {
                        // Any other column type keeps the raw cell text.
                        dataRepays[fields[j - 1]] = new FieldValue(cell);
                    }
                    j++;
                }
            }

            // True only for an empty row list, which is the case where the constructors add
            // placeholders.
            return rowsData.Count() == 0;

        }


        /// <summary>
        /// 排序后数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public SortedCollectionReplyData sort(SortArgs args)
        {
            // Orders every entry of data by the key built below, then returns the securities from
            // position begin, at most count of them.
            List<Security> securityCollection = new List<Security>();
            IwencaiField sortFieldDefination = args.sort_by as IwencaiField;
            // Ascending for smaller_first and descending for any other order; LINQ ordering is
            // stable, so equal keys keep the dictionary's enumeration order.
            var orderData = args.order == SortOrder.smaller_first ?
                data.OrderBy(item => {

                    // Sorting by full_code uses the security code text whatever values are stored.
                    if(args.sort_by .Equals(QuoteFields.full_code))
                    {
                        return new FieldValue(FieldDataType.@string, item.Key.Code.ToString());
                    }

                    FieldValue fieldValue = FieldValue.bad_value;
                    item.Value.TryGetValue(args.sort_by, out fieldValue);
                    // In this ascending branch the order is smaller_first, so this test cannot
                    // hold and bad values keep their own ordering; only the descending branch maps
                    // them to min_value, which puts them last.
                    if (fieldValue.IsBad && args.order == SortOrder.bigger_first)
                    {
                        return FieldValue.min_value;
                    }
                    else
                    {
                        // For the code-sort column, rows with a good value are ordered by code
                        // text instead of by the value.
                        if (sortFieldDefination.DisplayName.Equals(StringTable.CodeSortDisplayName()) && !fieldValue.IsBad)
                        {
                            return new FieldValue(FieldDataType.@string, item.Key.Code.ToString());
                        }
                    }
                    return fieldValue;
                })
                : data.OrderByDescending(item =>
                {
                    if (args.sort_by.Equals(QuoteFields.full_code))
                    {
                        return new FieldValue(FieldDataType.@string, item.Key.Code.ToString());
                    }

                    FieldValue fieldValue = FieldValue.bad_value;
                    item.Value.TryGetValue(args.sort_by, out fieldValue);
                    if (fieldValue.IsBad && args.order == SortOrder.bigger_first)
                    {
                        return FieldValue.min_value;
                    }
                    else
                    {
                        if (sortFieldDefination.DisplayName.Equals(StringTable.CodeSortDisplayName()) && !fieldValue.IsBad)
                        {
                            return new FieldValue(FieldDataType.@string, item.Key.Code.ToString());
                        }
                    }
                    return fieldValue;
                });
            // Paging example: 10 sorted entries with begin 4 and count 3 give gap 6 and a range of
            // 3, entries 4 to 6; begin 8 with count 5 gives gap 2, entries 8 and 9; begin 10 or
            // more gives none.
            var sortedList = orderData.ToList();
            var gap = sortedList.Count - args.begin;
            if (gap > 0)
            {
                foreach (var item in sortedList.GetRange(args.begin, Math.Min(gap, Math.Min(args.count, sortedList.Count))))
                {
                    securityCollection.Add(item.Key);
                }
            }



            // The requested count is passed on, not the number of securities returned.
            return new SortedCollectionReplyData(securityCollection, args.count);
        }

        /// <summary>
        /// Security to field values; placeholders hold bad_value for every field, and requested
        /// securities with no reply hold an empty dictionary.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, FieldValue>> data { get; set; }

    }
}
