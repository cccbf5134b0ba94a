/*
 * Shared helpers for building and interpreting quote subscriptions. They split securities, markets
 * and quote fields into groups the service handles and groups it does not. They compare the
 * securities a subscription already holds with newly requested ones, and build subscription keys
 * that carry a market suffix for the markets listed in markets_use_new_id. ParseTimeTableReply
 * turns rows of positional JSON values into dictionaries keyed by quote field. RequestSlotAsync is
 * the one path that sends a V4 request, and it works only for DataSessionSlot sessions.
 */
using System;

using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.DataModel.Business;
using System.Text.Json;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using App.Dispatchers;
using App.Parsing;
using App.Text;


namespace Snapshots{
    internal static class SubscriptionUtils
    {
        /// <summary>
        /// Fields come from the reply's own field list for TradeClass.Intraday, and each row of the
        /// value array is matched to them by position. The factory gets the security and the row
        /// count and supplies the reply object. The method returns default if the value node is
        /// missing or the factory returns null.
        /// </summary>
        internal static T ParseTimeTableReply<T>(JsonElement jsonElement,
            Func<Security, int, T> func,
            string source = "") where T : ITimeTableReplyData
        {
            var secCode = JsonElementExtensions.ToSecurity(jsonElement);

            if (!jsonElement.TryGetProperty(GmsJsonDefine.ValueNode, out var valueElement))
            {
                return default;
            }

            var listFields = JsonElementExtensions.GetQuoteFields(jsonElement, TradeClass.Intraday).ToList();

            int count = valueElement.GetArrayLength();

            var stToRet = func.Invoke(secCode, count);

            if (stToRet is null)
            {
                return default;
            }

            foreach (var item in valueElement.EnumerateArray())
            {
                // The index restarts for every row, so each row is matched against the field list
                // from its first field.
                int i = 0;

                var dicData = new Dictionary<QuoteField, object>(item.GetArrayLength());
                // The row dictionary is added before it is filled, so a row with no values still
                // appears as an empty entry.
                stToRet.Data.Add(dicData);

                foreach (var inner in item.EnumerateArray())
                {
                    // 字段数量和数值数量不匹配
                    if (!(i < listFields.Count))
                    {
                        break;
                    }

                    var listField = listFields[i++];

                    if (listField.Equals(QuoteFields.date_time))
                    {
                        // With fields [date_time, close] and row [1000, 5.2], the row holds
                        // 00:00:01 UTC on 1 January 1970 under date_time and 5.2 under close, and
                        // the row can then be looked up by that time in TimeToDictionary.
                        var lTimestampValue = inner.GetInt64();
                        var timeValue = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(lTimestampValue);

                        dicData[listField] = timeValue;
                        stToRet.TimeToDictionary[timeValue] = dicData;
                    }
                    else if (source == ResponseLookupKeys.KeyFive && listField.Equals(QuoteFields.close))
                    {
                        // When the source is ResponseLookupKeys.KeyFive, a close value is stored
                        // under QuoteFields.latest and the row gets no close entry.
                        var objValue1 = JsonElementExtensions.ToScalarValue(inner);
                        dicData[QuoteFields.latest] = objValue1;
                    }
                    else
                    {
                        var objValue = JsonElementExtensions.ToScalarValue(inner);
                        dicData[listField] = objValue;
                    }
                }
            }

            return stToRet;
        }

        /// <summary>
        /// US and Hong Kong securities, and securities in the markets listed in es, go to
        /// Securities; every other security goes to OtherSecurities.
        /// </summary>
        internal static SecurityLists BuildMarketsParam(IEnumerable<Security> securities)
        {
            var result = new SecurityLists();

            foreach (var security in securities)
            {
                if (security.Market.IsOneOfUsa() ||
                    security.Market.IsOneOfHongkong() ||
                    es.Contains(security.Market))
                {
                    result.Securities.Add(security);
                }
                else
                {
                    result.OtherSecurities.Add(security);
                }
            }

            return result;
        }

        /// <summary>
        /// A key listed in markets_use_new_id gets a market suffix only when the market is in that
        /// key's list; any other key and market pair returns the key unchanged.
        /// </summary>
        internal static string ResolveSharedKey(Market market, string subscribeKey) => subscribeKey switch
        {
            _ when markets_use_new_id.TryGetValue(subscribeKey, out var markets) && markets.Contains(market) => CombineMarketFlag(market, subscribeKey),
            _ => subscribeKey,
        };

        /// <summary>
        /// The suffix is the StringTable.Text43 separator followed by the first three characters of
        /// the market's string form.
        /// </summary>
        private static string CombineMarketFlag(Market market, string subscribeKey) => subscribeKey + StringTable.Text43() + market.ToString().Substring(0, 3);

        /// <summary>
        /// Only US markets count as supported; every other market goes to UnSupportedMarkets.
        /// </summary>
        internal static MarketsParam BuildMarketsParam(IEnumerable<Market> items)
        {
            var resultParam = new MarketsParam();

            foreach (var item in items)
            {
                if (item.IsOneOfUsa())
                {
                    resultParam.SupportedMarkets.Add(item);
                }
                else
                {
                    resultParam.UnSupportedMarkets.Add(item);
                }
            }

            return resultParam;
        }

        /// <summary>
        /// A subscribe that does not implement ITradeClassHolder falls back to the intraday trade
        /// class.
        /// </summary>
        public static string GetTradeClass(this ISubscribe subscribe)
        {
            var tradeClass = TradeClassDefinition.Intraday;
            if (subscribe is ITradeClassHolder subscribeFlag)
            {
                tradeClass = subscribeFlag.TradeClass;
            }
            return tradeClass;
        }

        /// <summary>
        /// The request is serialized as a V4 request, and the service type is passed as a ushort
        /// under ProtocolDefine.RequestID. Any session that is not a DataSessionSlot gets null, so
        /// callers must check for null.
        /// </summary>
        internal static async Task<DataResponseSlot> RequestSlotAsync(this IDataSession dataSession, ISerializer request, string key, ServiceTypeV4 serviceType)
        {
            if (dataSession is DataSessionSlot eventHandlerInvoker)
            {
                var requestInfo = new RequestInfo() { RequestString = request.ToSerializer(), RequestType = ProtocolType.V4 };
                requestInfo.ExtraParams = new Dictionary<string, object>() {
                    { ProtocolDefine.RequestID, (ushort)serviceType }
                };
                requestInfo.Key = key;
                return await eventHandlerInvoker.RequestDataAsync(requestInfo);
            }

            return null;
        }

        /// <summary>
        /// Because the sets are HashSets, a security asked for by several jobs is kept once. Jobs
        /// with no ISecuritiesHolder, or with null securities, add nothing.
        /// </summary>
        internal static CollectedSecurities CollectSecurities(IReadOnlyCollection<DataPushJob> addedItems, bool filterUsFields = false)
        {
            var result = new CollectedSecurities();

            foreach (var item in addedItems)
            {
                var securitiesHolder = item.Subscription.Subscribe as ISecuritiesHolder;

                if (securitiesHolder is null || securitiesHolder.Securities is null)
                {
                    continue;
                }

                result.SupportedSecurities.UnionWith(securitiesHolder.Securities);


                // If any of the holder's fields, after calculated fields are expanded, is a depth
                // field, all of its securities are also added to UnsupportedSecurities; they stay
                // in SupportedSecurities as well.
                if (filterUsFields && securitiesHolder is IFieldsHolder { Fields: { } fields })
                {
                    var validFields = FieldSelector.ExpandCalculatedBaseFields(fields);
                    var tmpListQuoteFields = validFields.FirstOrDefault(x => FieldSelector.DepthFieldIds.Contains(x.FieldID));

                    if (tmpListQuoteFields != null)
                    {
                        result.UnsupportedSecurities.UnionWith(securitiesHolder.Securities);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Splits securities against a subscription. Securities gets the requested ones that are
        /// not yet subscribed, and ExceptSecurities gets the subscribed ones no longer requested.
        /// With no subscription, or one with no securities, every requested security is new and
        /// ExceptSecurities stays empty.
        /// </summary>
        internal static SecuritySplit DiffSecurities(
            DataSubscription subscription,
            IEnumerable<Security> currentSecurities)
        {
            var result = new SecuritySplit();

            if (subscription is not null)
            {
                if (subscription.Subscribe is ISecuritiesHolder securitiesHolder
                    && securitiesHolder.Securities is not null && securitiesHolder.Securities.Any())
                {
                    // Both results come from Except, which is deferred, so they are worked out
                    // each time they are enumerated.
                    result.Securities = currentSecurities.Except(securitiesHolder.Securities);
                    result.ExceptSecurities = securitiesHolder.Securities.Except(currentSecurities);

                    return result;
                }
            }

            result.Securities = currentSecurities;
            return result;
        }

        /// <summary>
        /// A field goes to QuoteFields if the V4 collection contains it and to OtherQuoteFields if
        /// not; the input order is kept within each list.
        /// </summary>
        public static QuoteFieldLists SplitQuoteFields(IEnumerable<QuoteField> addedQuoteFields, IReadOnlyCollection<QuoteField> quoteFieldsFromV4)
        {
            QuoteFieldLists quoteFieldTuple = new QuoteFieldLists();

            foreach (var item in addedQuoteFields)
            {
                if (quoteFieldsFromV4.Contains(item))
                {
                    quoteFieldTuple.QuoteFields.Add(item);
                }
                else
                {
                    quoteFieldTuple.OtherQuoteFields.Add(item);
                }
            }

            return quoteFieldTuple;
        }

        /// <summary>
        /// Markets whose securities BuildMarketsParam counts with the US and Hong Kong ones.
        /// </summary>
        private static List<Market> es = new List<Market> { Markets.USStockOption };

        /// <summary>
        /// Maps each subscribe key to the markets whose shared key gets a market suffix in
        /// ResolveSharedKey.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, List<Market>> markets_use_new_id = new Dictionary<string, List<Market>>
        {
            { StringTable.Text161(), new() { Markets.USStockOption } },
            { StringTable.Text162(), new() { Markets.USStockOption } }
        };

        /// <summary>
        /// A security can be in both sets, because UnsupportedSecurities is filled only on top of
        /// SupportedSecurities.
        /// </summary>
        internal class CollectedSecurities
        {
            internal HashSet<Security> SupportedSecurities = new HashSet<Security>();
            internal HashSet<Security> UnsupportedSecurities = new HashSet<Security>();
        }

        /// <summary>
        /// Both members default to empty lists, so callers can enumerate them even when nothing was
        /// compared.
        /// </summary>
        internal class SecuritySplit
        {
            internal IEnumerable<Security> Securities { get; set; } = new List<Security>();
            internal IEnumerable<Security> ExceptSecurities = new List<Security>();
        }
    }
}
