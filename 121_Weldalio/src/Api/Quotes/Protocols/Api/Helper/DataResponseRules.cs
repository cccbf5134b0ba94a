/*
 * Extension methods over push jobs: one picks the jobs whose subscribe operation accepts a push
 * key, the other folds a response into data keyed by each subscription's shared key.
 */
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class DataResponseRules
{
    public static List<DataPushJob> FilterDataPushJob(this List<DataPushJob> source, DataPushKey pushKey)
    {
        List<DataPushJob> filtedJobs = new List<DataPushJob>();

        foreach (var job in source)
        {
            // Jobs whose Subscribe is not an ISubscribe are left out of the result.
            if (job.Subscription.Subscribe is ISubscribe subscribe)
            {
                if (subscribe.SubscribeOperation.IsFilter(subscribe, pushKey))
                {
                    filtedJobs.Add(job);
                }
                continue;
            }
        }

        return filtedJobs;
    }

    /// <summary>
    /// Starts from the slot's ParseData dictionary when the response is a slot, so results are
    /// written into it; otherwise starts from a new one.
    /// </summary>
    public static SubscribeDataBaseDic ParseScribeData(this List<DataPushJob> source, DataResponse response)
    {
        SubscribeDataBaseDic subscribeDatas;
        
        if (response is DataResponseSlot slot)
        {
            subscribeDatas = slot.ParseData;
        }
        else
        {
            subscribeDatas = new();
        }

        foreach (var job in source)
        {
            if (job.Subscription.Subscribe is ISubscribe subscribe)
            {
                var sharedKey= subscribe.SharedKey;
                subscribeDatas.TryGetValue(sharedKey,out var existData);

                // Each operation receives whatever is already stored under its shared key, so jobs
                // sharing a key build on one another; a null result leaves the stored entry
                // unchanged.
                var pushData= subscribe.SubscribeOperation.ParseData(job, existData, response);
                if (pushData is not null)
                {
                    subscribeDatas[sharedKey] = pushData;
                }
            }
        }

        return subscribeDatas;
    }
}
