/*
 * Narrows a batch of push jobs to the ones a data push applies to, then merges each kept job's
 * parsed response into a map keyed by its subscribe's SharedKey. FilterJobs leaves the choice to
 * each subscribe operation's IsFilter, and ParseResponses lets ParseData combine new response data
 * with whatever the map already holds for that key.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System.Collections.Generic;

namespace Snapshots;

internal class SubscribeDataMap : Weldalio.Api.Quotes.Protocols.Api.Helper.SubscribeDataBaseDic
{

}

internal static class PushJobExtensions
{
    /// <summary>
    /// Jobs whose Subscription.Subscribe is null are dropped; the input order is kept for the rest.
    /// </summary>
    public static List<DataPushJob> FilterJobs(this IReadOnlyList<DataPushJob> subscriptions, DataPushKey dataPushKey)
    {
        var result = new List<DataPushJob>();

        foreach (var item in subscriptions)
        {
            var subscribe = item.Subscription.Subscribe;

            if (subscribe is null)
            {
                continue;
            }

            var isFilter = subscribe.SubscribeOperation.IsFilter(subscribe, dataPushKey);

            if (isFilter)
            {
                result.Add(item);
            }
        }

        return result;
    }

    public static SubscribeDataMap ParseResponses(this List<DataPushJob> addedItems, DataResponse responseData)
    {
        // A DataResponseSlot brings its own SubscribeCache, so parsed data goes into that cache
        // and builds on earlier responses; any other response type starts from an empty map.
        var result = responseData is DataResponseSlot { } bridgeSlot ? bridgeSlot.SubscribeCache : new SubscribeDataMap();

        foreach (var item in addedItems)
        {
            var subscribeOperation = item.Subscription.Subscribe;

            if (subscribeOperation is not null)
            {
                var sharedKey = subscribeOperation.SharedKey;

                // Jobs that share a SharedKey are chained: each ParseData call gets the value
                // stored by the previous one, or null if the key is absent.
                result.TryGetValue(sharedKey, out var subscribeItemData);

                subscribeItemData = subscribeOperation.SubscribeOperation.ParseData(item, subscribeItemData, responseData);

                // A null ParseData result leaves any earlier entry for the key unchanged.
                if (subscribeItemData is not null)
                {
                    result[sharedKey] = subscribeItemData;
                }
            }
        }

        return result;
    }
}
