/*
 * Reads sort-market JSON replies into dataRecord.Data, keyed by group or trade-class key and then
 * by security, with per-field values. ParseSortMarketReply pairs each security's positional value
 * array with a field list from the same item and then merges every security's values into the data
 * pool of the matching trade class. ParseSecurityFieldValues stores one raw value per security
 * under a single field and does not touch the data pool. A reader that is not a JSON array leaves
 * the record unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Interface.Reponse;
using App.Dispatchers;
using App.Parsing;
using App.Text;

namespace Snapshots
{
    static class SortMarketReplyParser
    {
        /// <summary>
        /// For each security in the array, stores the value under property Key11 against a DateTime
        /// field whose id is parsed from t, grouped by groupKey. If t does not parse as a
        /// uint, securities are still collected but no values are stored.
        /// </summary>
        internal static void ParseSecurityFieldValues(JsonElement reader, JsonElement t, string groupKey, ISortMarketReplyData dataRecord)
        {
            if (reader.ValueKind == JsonValueKind.Array)
            {
                // Adding two to the array length only sizes the list and dictionaries; it does not
                // limit how many entries they can take.
                var count = reader.GetArrayLength() + 2;
                // Any list already on the record is replaced, not extended.
                dataRecord.securities = new List<Security>(count);

                foreach (var securityRecord in reader.EnumerateArray())
                {
                    var security = JsonElementExtensions.ToSecurity(securityRecord);
                    dataRecord.securities.Add(security);
                    if (uint.TryParse(t.ToString(), out var fieldId))
                    {
                        var quoteField = new QuoteField(fieldId, StringTable.Text64(), FieldDataType.DateTime, TradeClass.Current);
                        if (!dataRecord.Data.TryGetValue(groupKey, out var securityData))
                        {
                            securityData = new SecurityDataDic(count);
                            dataRecord.Data[groupKey] = securityData;
                        }
                        if (!securityData.TryGetValue(security, out var fieldValue))
                        {
                            fieldValue = new Dictionary<Field, object>();
                            securityData[security] = fieldValue;
                        }

                        // GetProperty throws when Key11 is absent, and the raw scalar is stored
                        // without the FieldValue wrapper used by ParseSortMarketReply.
                        fieldValue[quoteField] = JsonElementExtensions.ToScalarValue(securityRecord.GetProperty(ConfigStrings.Key11));
                    }
                }
            }
        }

        internal static void ParseSortMarketReply(JsonElement reader, ISortMarketReplyData dataRecord)
        {
            if (reader.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in reader.EnumerateArray())
                {
                    // Items lacking either the field descriptor or the securities array are
                    // skipped.
                    if (item.TryGetProperty(ConfigStrings.Key12, out var fieldElement)
                        && item.TryGetProperty(ConfigStrings.Key11, out var securities))
                    {
                        var fields = JsonElementExtensions.GetQuoteFields(fieldElement, TradeClass.Current).ToList();
                        var currentTradeClassKey = JsonElementExtensions.GetStringProperty(fieldElement, ConfigStrings.Key24);
                        // The capacity comes from the outer item count, not from the number of
                        // securities in this item.
                        var count = reader.GetArrayLength() + 2;
                        if (!dataRecord.Data.TryGetValue(currentTradeClassKey, out var data))
                        {
                            data = new SecurityDataDic(count);
                            dataRecord.Data[currentTradeClassKey] = data;
                        }
                        foreach (var securityRecord in securities.EnumerateArray())
                        {
                            var security = JsonElementExtensions.ToSecurity(securityRecord);
                            var fieldIndex = 0;
                            if (!data.TryGetValue(security, out var securityData))
                            {
                                securityData = new Dictionary<Field, object>();
                                data[security] = securityData;
                            }

                            // A security without a values array still gets an empty entry in data
                            // but is not merged into the pool.
                            if (securityRecord.TryGetProperty(ConfigStrings.Key11, out var requestFildItems) && requestFildItems.ValueKind == JsonValueKind.Array)
                            {
                                foreach (var fieldValueElement in requestFildItems.EnumerateArray())
                                {
                                    // Values map to fields by position: with fields [F1, F2] and
                                    // values [10.5, 3], F1 gets 10.5 and F2 gets 3. A value beyond
                                    // the end of the field list throws
                                    // ArgumentOutOfRangeException.
                                    var field = fields[fieldIndex++];
                                    var value = JsonElementExtensions.ToScalarValue(fieldValueElement);
                                    securityData[field] = new FieldValue(value);
                                }
                                // The pool is chosen from the item's own trade-class key, so items
                                // with different keys merge into different pools.
                                var tradeClass = TradeClassHelper.GetTradeClassFromKey(currentTradeClassKey);
                                DataPool.GetDataPool(tradeClass).MergeDataTable(security, securityData, false);
                            }
                        }
                    }
                }
            }
        }
    }
}
