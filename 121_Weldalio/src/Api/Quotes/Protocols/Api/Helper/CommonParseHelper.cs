/*
 * Helpers for the V4 quote protocol. They parse a JSON time-table reply into one field dictionary
 * per row. They split securities or markets into supported and unsupported sets. They group
 * securities by request tag key and send one data-center request per group. They also work out
 * which securities a set of push jobs needs, and how that set differs from what the server already
 * has subscribed.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;


namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class CommonParseHelper
{
    /// <summary>
    /// Returns default when the element has no value node or when the creator returns null;
    /// otherwise each array row is matched to the field list by column position.
    /// </summary>
    internal static T? ParseTimeTableV4Data<T>(JsonElement jsonELement,
        Func<Security, int, T> createor,
        string dataClass = "") where T : ITimeTableReplyData
    {
        var sercurity = jsonELement.GetSecurity();

        if (!jsonELement.TryGetProperty(GmsJsonDefine.ValueNode, out var dataTable))
        {
            return default;
        }

        var qFields = jsonELement.GetFields().ToList();

        var dataRowCount = dataTable.GetArrayLength();
        var replyData = createor(sercurity, dataRowCount);
        if (replyData == null)
        {
            return default;
        }
        foreach (var eachRow in dataTable.EnumerateArray())
        {
            var indexCol = 0;
            var dicOneRowData = new Dictionary<QuoteField, object?>(eachRow.GetArrayLength());

            // The row is added before it is filled, so rows keep the reply's order and a row with
            // no values still yields an empty dictionary.
            replyData.Data.Add(dicOneRowData);

            foreach (var eachItem in eachRow.EnumerateArray())
            {
                // Uses continue rather than break, so extra columns are skipped; with 3 fields and
                // a 5-value row, the last two values are ignored.
                if (indexCol >= qFields.Count)
                {
                    continue;
                }

                var field = qFields[indexCol++];
                if (field.Equals(QuoteFields.date_time))
                {
                    var time = eachItem.GetInt64();
                    // The value is read as milliseconds since the Unix epoch in UTC, so 1000
                    // becomes one second past the epoch.
                    var realTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(time);
                    dicOneRowData[field] = realTime;
                    // Indexes the same dictionary object by its time; if two rows share a
                    // timestamp, the later row replaces the earlier one here.
                    replyData.TimeToDictionary[realTime] = dicOneRowData;
                }
                else if ((dataClass == DataClassDefinition.Trend) && field.Equals(QuoteFields.close))
                {
                    var value = eachItem.GetObject();
                    dicOneRowData[QuoteFields.latest] = value;
                }
                else dicOneRowData[field] = eachItem.GetObject();
            }
        }

        return replyData;
    }

    /// <summary>
    /// A security counts as supported when its market is a USA or Hong Kong market or is in
    /// V4SupportedMarkets; every other security goes to the unsupported list, with input order
    /// kept.
    /// </summary>
    internal static SecuritiesParam GetRequestSecuritiesV4Rules(IEnumerable<Security> securities)
    {
        var securittiesParam = new SecuritiesParam();
        foreach (var security in securities)
        {
            if (security.Market.IsOneOfUsa()
                || security.Market.IsOneOfHongkong()
                || V4SupportedMarkets.Contains(security.Market))
            {
                securittiesParam.SupportedSecurities.Add(security);
                continue;
            }
            securittiesParam.UnSupportedSecurities.Add(security);
        }
        return securittiesParam;
    }

    static List<Market> V4SupportedMarkets { get; } = [Markets.USStockOption];

    /// <summary>
    /// Only a business key listed in _bussinessToTagKeys gets a market-specific key, and only for
    /// the markets listed under it; every other pair returns businessKey unchanged.
    /// </summary>
    internal static string GetTagKey(Market market, string businessKey)
    {
        if (_bussinessToTagKeys.TryGetValue(businessKey, out var markets))
        {
            if (markets.Contains(market))
            {
                return GetMarketTagKey(market, businessKey);
            }
        }
        return businessKey;
    }

    static readonly IReadOnlyDictionary<string, List<Market>> _bussinessToTagKeys =
        new Dictionary<string, List<Market>>
        {
            { ProtocolV4TagsDefines.HqBase, [Markets.USStockOption] },
            { ProtocolV4TagsDefines.HqSubscribe, [Markets.USStockOption] }
        };

    internal static async Task<List<IResponseMessage>> QueryDataV4Async<T>(IDataCenter dataCenter,
        ServiceTypeV4 serviceType,
        string businessKey,
        T paramesters) where T : ISerializer, ISecuritiesHolder
    {
        var result = new List<IResponseMessage>();
        // Securities that map to the same tag key share one request, and the group key is what is
        // passed to RequestDataV4Async.
        var grouped = paramesters.Securities.GroupBy(s => GetTagKey(s.Market, businessKey));
        foreach (var group in grouped)
        {
            var parmters = paramesters;
            parmters.Securities = group.ToList();
            // Serializes after Securities is set, so each request carries only its own group's
            // securities.
            var json = parmters.ToSerializer();
            result.Add(await dataCenter.RequestDataV4Async(group.Key, serviceType, json));
        }

        return result;
    }

    static string GetMarketTagKey(Market market, string businessKey)
    {
        // Builds the key from the first three characters of the market's string form; a string
        // shorter than three characters makes Substring throw.
        return $"{businessKey}-{market.ToString().Substring(0, 3)}";
    }

    /// <summary>
    /// Unlike the securities overload, this one accepts only USA markets; Hong Kong markets and
    /// V4SupportedMarkets count as unsupported here.
    /// </summary>
    internal static MarketsParam GetRequestSecuritiesV4Rules(IEnumerable<Market> markets)
    {
        var securittiesParam = new MarketsParam();
        foreach (var market in markets)
        {
            if (market.IsOneOfUsa())
            {
                securittiesParam.SupportedMarkets.Add(market);
                continue;
            }
            securittiesParam.UnSupportedMarkets.Add(market);
        }
        return securittiesParam;
    }

    public static string GetTradeClass(this ISubscribe subscribe)
    {
        // Falls back to intraday when the subscription carries no trade class.
        var tradeClass = TradeClassDefinition.Intraday;
        if (subscribe is ITradeClassHolder tradeClassHolder)
        {
            tradeClass = tradeClassHolder.TradeClass;
        }
        return tradeClass;
    }

    internal static async Task<DataResponseSlot?> SendSubscribeV4(this IDataSession dataSession,
        ISerializer protocol,
        string tagKey,
        ServiceTypeV4 serverType)
    {

        // Sessions that are not a DataSessionSlot send nothing and return null.
        if (dataSession is DataSessionSlot dataSlot)
        {
            var requestInfo = new RequestInfo
            {
                RequestString = protocol.ToSerializer(),
                RequestType = ProtocolType.V4,
                ExtraParams = new Dictionary<string, object>
                 {
                    {ProtocolDefine.RequestID, (ushort)serverType}
                 },
                Key = tagKey
            };
            return (DataResponseSlot?)await dataSlot.RequestDataAsync(requestInfo);
        }

        return default;
    }

    internal class SubscriptionQueues
    {
        internal HashSet<Security> ToSubscribeSecurities = [];
        internal HashSet<Security> BookSecurities = [];
    }

    /// <summary>
    /// Collects the union of all jobs' securities, with duplicates removed by the HashSet. Book
    /// securities are gathered only when requested and only from jobs whose fields include an
    /// order-book field ID after FilterCalcIds.
    /// </summary>
    internal static SubscriptionQueues GetSecuritiesToSubscribe(
        IReadOnlyCollection<DataPushJob> jobs,
        bool needFindBookSecurities = false)
    {
        SubscriptionQueues queues = new SubscriptionQueues();
        foreach (var job in jobs)
        {
            if (job.Subscription.Subscribe is ISecuritiesHolder securitiesSubscribe)
            {
                if (securitiesSubscribe.Securities == null)
                {
                    // A job whose security list is null adds nothing to either set.
                    continue;
                }
                queues.ToSubscribeSecurities.UnionWith(securitiesSubscribe.Securities);
                if (needFindBookSecurities)
                {
                    if (securitiesSubscribe is IFieldsHolder fieldsSubscribe && fieldsSubscribe.Fields != null)
                    {
                        var sighQuoteField = fieldsSubscribe.Fields
                            .FilterCalcIds().FirstOrDefault(field => RealtimeParseHelper.OrderBookIds.Contains(field.FieldID));
                        if (sighQuoteField is not null)
                        {
                            queues.BookSecurities.UnionWith(securitiesSubscribe.Securities);
                        }
                    }
                }
            }
        }
        return queues;
    }

    internal class SubscriptionSecuritiesChangedInfo
    {
        internal IEnumerable<Security> RemovedSecurities = new List<Security>();
        internal IEnumerable<Security> AddedSecurities { get; set; } = new List<Security>();

    }

    /// <summary>
    /// Compares what should be subscribed with the server's current subscription. Added and removed
    /// are lazy Except sequences, so they are evaluated on enumeration and contain no duplicates.
    /// </summary>
    internal static SubscriptionSecuritiesChangedInfo GetSecuritiesChangedInfo(DataSubscription serverSubscribe, IEnumerable<Security> toSubscribeSecurities)
    {
        var changedInfo = new SubscriptionSecuritiesChangedInfo();

        //服务器已经有订阅
        if (serverSubscribe != null)
        {
            if (serverSubscribe.Subscribe is ISecuritiesHolder securitiesSubscribe)
            {
                if (securitiesSubscribe.Securities != null && securitiesSubscribe.Securities.Any())
                {
                    changedInfo.AddedSecurities = toSubscribeSecurities.Except(securitiesSubscribe.Securities);
                    changedInfo.RemovedSecurities = securitiesSubscribe.Securities.Except(toSubscribeSecurities);

                    // With an existing non-empty server list, added is new minus existing and
                    // removed is existing minus new.
                    return changedInfo;
                }
            }
        }

        //服务器上面没有订阅
        changedInfo.AddedSecurities = toSubscribeSecurities;

        return changedInfo;
    }
}
