/*
 * Reads V4 JSON sort replies into an ISortMarketReplyData. Both methods fill the same nested
 * store, replyData.Data, keyed first by trade-class string, then by security, then by field, and
 * create each level on first use. ParseSortV4Data also records the securities in reply order and
 * keeps one sort value per security. ParseAppdendsV4Data maps extra field values by position onto
 * the fields a describe block lists, then merges each security's row into the shared data pool of
 * its trade class. Input that is not a JSON array is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    internal static class SortRules
    {
        internal static void ParseSortV4Data(JsonElement jsonELement, JsonElement sortFieldELement, string tradeClass, ISortMarketReplyData replyData)
        {
            // Parse sort data.
            // 读取排序数据.
            if (jsonELement.ValueKind == JsonValueKind.Array)
            {
                // Capacity is the element count plus two, so 3 elements give 5; it also sizes a
                // newly created trade-class dictionary.
                var capiticy = jsonELement.GetArrayLength() + 2;
                // This replaces any earlier securities list, so the list holds only this reply's
                // securities.
                replyData.securities = new List<Security>(capiticy);

                foreach (var field in jsonELement.EnumerateArray())
                {
                    //取得股票对象.
                    var security = field.GetSecurity();
                    replyData.securities.Add(security);

                    // The sort field id is parsed for each element but is the same every time; if
                    // it is not an unsigned integer, the securities are still listed but no values
                    // are stored.
                    if (uint.TryParse(sortFieldELement.ToString(), out var parsedSortIndex))
                    {
                        QuoteField quoteField = new QuoteField(parsedSortIndex, "", FieldDataType.Double,TradeClass.Spot);
                        if (!replyData.Data.TryGetValue(tradeClass, out var tempData))
                        {
                            tempData = new SecurityDataDic(capiticy);
                            replyData.Data[tradeClass] = tempData;
                        }
                        if (!tempData.TryGetValue(security, out var marketData))
                        {
                            marketData = new Dictionary<Field, object>();
                            tempData[security] = marketData;
                        }

                        // The raw value is stored as it is, unlike the append path, which wraps
                        // values in FieldValue.
                        marketData[quoteField] = field.GetProperty(ResponseDefinition.Value).GetObject();
                    }
                }
            }
        }

        internal static void ParseAppdendsV4Data(JsonElement jsonELement, ISortMarketReplyData replyData)
        {
            if (jsonELement.ValueKind == JsonValueKind.Array)
            {
                foreach (var marketField in jsonELement.EnumerateArray())
                {
                    if (marketField.TryGetProperty(ResponseDefinition.Describe, out var marketDescribe)
                        && marketField.TryGetProperty(ResponseDefinition.Value, out var marketDataValue))
                    {
                        // The field order in the describe block decides which value lands in which
                        // field.
                        List<QuoteField> quoteFields =
                            marketDescribe.GetFields(TradeClass.Spot).ToList();
                        string tradeClass = marketDescribe.GetStringValue(ResponseDefinition.TradeClass);
                        // Sized from the count of describe blocks, not from the count of
                        // securities.
                        int capiticy = jsonELement.GetArrayLength() + 2;
                        if (!replyData.Data.TryGetValue(tradeClass, out var tempData))
                        {
                            tempData = new SecurityDataDic(capiticy);
                            replyData.Data[tradeClass] = tempData;
                        }

                        foreach (var security in marketDataValue.EnumerateArray())
                        {
                            //use name to get security value.
                            Security securityObj = security.GetSecurity();
                            int j = 0;

                            // The entry is created before the value checks, so a security without
                            // a value array still gets an empty row and is not merged into the
                            // pool.
                            if (!tempData.TryGetValue(securityObj, out var marketData))
                            {
                                marketData = new Dictionary<Field, object>();
                                tempData[securityObj] = marketData;
                            }

                            if (!security.TryGetProperty(ResponseDefinition.Value, out var securityValues))
                            {
                                continue;
                            }

                            if (securityValues.ValueKind != JsonValueKind.Array)
                            {
                                continue;
                            }

                            foreach (var securityArray in securityValues.EnumerateArray())
                            {
                                // Values map by position: with fields [A, B] and values [1.5, 7],
                                // A gets 1.5 and B gets 7; j restarts at zero for each security.
                                var quoteField = quoteFields[j++];
                                marketData[quoteField] = new FieldValue(securityArray.GetObject())
                                {

                                };
                            }

                            // Each security's row is merged into the pool for the trade class
                            // parsed from the describe block's key, after all its values are set.
                            Core.TradeClass tTradeClass = Core.TradeClassHelper.GetTradeClassFromKey(tradeClass);
                            DataPool
                                .GetDataPool(tTradeClass)
                                .MergeDataTable(securityObj, marketData, false);

                        }
                    }
                }
            }


        }

    }
}
