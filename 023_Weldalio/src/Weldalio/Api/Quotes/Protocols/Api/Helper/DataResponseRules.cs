/*
 * Extension methods over a list of push jobs. One keeps the jobs whose subscription operation
 * accepts a push key. The other runs each job's operation over a response and gathers the parsed
 * results in a dictionary keyed by the subscription's shared key. Jobs with no subscribe object
 * are skipped by both.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    internal static class DataResponseRules
    {
        /// <summary>
        /// Returns a new list in source order and leaves the source list unchanged.
        /// </summary>
        public static List<DataPushJob> FilterDataPushJob(this List<DataPushJob> source, DataPushKey pushKey)
        {
            var result = new List<DataPushJob>();
            foreach (var item in source)
            {
                var ss = item.Subscription.Subscribe;
                if (ss != null)
                {
                    if (ss.SubscribeOperation.IsFilter(ss, pushKey))
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        public static SubscribeDataBaseDic ParseScribeData(this List<DataPushJob> source, DataResponse response)
        {
            SubscribeDataBaseDic scribeDataDic;
            var rs = response as DataResponseSlot;
            // A slot response reuses and fills its own parsed-data cache (SubscribeCache); any
            // other response starts a fresh one.
            scribeDataDic = rs != null ? rs.SubscribeCache : new SubscribeDataBaseDic();

            foreach (var item in source)
            {
                var ss = item.Subscription.Subscribe;
                if (ss != null)
                {
                    string shareKey = ss.SharedKey;
                    // Jobs that share a SharedKey chain through one entry: each gets the value the
                    // previous job left (null for the first) and may return it updated or
                    // replaced.
                    scribeDataDic.TryGetValue(shareKey, out var scribeData);
                    scribeData = ss.SubscribeOperation.ParseData(item, scribeData, response);
                    // A null parse result keeps any existing entry rather than removing it.
                    if (scribeData != null)
                    {
                        scribeDataDic[shareKey] = scribeData;
                    }
                }

            }
            return scribeDataDic;
        }
    }
}
