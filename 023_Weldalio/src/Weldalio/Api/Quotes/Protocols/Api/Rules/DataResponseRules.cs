/*
 * Selects the push jobs whose subscription accepts a push key, and merges each job's parsed part
 * of a response into one dictionary keyed by SharedKey.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class DataResponseRules
    {
        public static List<DataPushJob> FilterDataPushJob(this List<DataPushJob> source,DataPushKey pushKey)
        {
            List<DataPushJob> rel = new List<DataPushJob>();
            foreach (var job in source)
            {
                var subContent = job.Subscription.Subscribe;
                // Jobs with no Subscribe are dropped, and the kept jobs stay in source order.
                if(subContent != null  && subContent.SubscribeOperation.IsFilter(subContent,pushKey))
                {
                    rel.Add(job);
                }
            }
            return rel;
        }

        /// <summary>
        /// 返回：订阅数据（将Response 解析过后的数据）
        /// </summary>
        public static SubscribeDataBaseDic ParseScribeData(this List<Core.Protocols.DataPushJob> source, DataResponse response)
        {
            SubscribeDataBaseDic rel;
            // A slot response seeds the result with its already parsed data, so new results are
            // written into that dictionary; any other response starts from an empty one.
            if (response is Core.Protocols.Slot.DataResponseSlot slot)
            {
                rel = slot.ParseData;
            }
            else
            {
                rel = new SubscribeDataBaseDic();
            }
            foreach (var job in source)
            {
                var subContent = job.Subscription.Subscribe;
                if (subContent != null)
                {
                    var sharekey = subContent.SharedKey;
                    rel.TryGetValue(sharekey, out var srcData);

                    // srcData is the default value when the key is absent; jobs that share a
                    // SharedKey see the previous job's result, and a null result leaves the stored
                    // value unchanged.
                    var relData = subContent.SubscribeOperation.ParseData(job, srcData, response);
                    if(relData!= null)
                    {
                        rel[sharekey] = relData;
                    }
                }
            }
            return rel;
        }
    }
}
