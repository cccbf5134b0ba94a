/*
 * Splits a realtime request into values answerable from DataPool and dispatch entries that still
 * need a live query. Three fields can be served locally; for the others, and for any cacheable
 * field missing for some securities, RealTimeDispatchInfo entries are built. Index markets get NaN
 * for price limits instead of a pool lookup. If anything throws, the caller still gets one
 * dispatch covering every security and field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.DataModel.Cache;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Cache
{
    public class DistributeCacheService
    {
        /// <summary>
        /// The only fields looked up in DataPool; every other requested field goes to a live query.
        /// </summary>
        private static List<QuoteField> cacheQuoteFields = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.upperlim,
            QuoteFields.lowerlim
        };

        /// <summary>
        /// 针对某些市场的数据，设置NaN值。
        /// </summary>
        private static Dictionary<QuoteField, List<Market>> MarketFilter = new Dictionary<QuoteField, List<Market>>()
        {
            { QuoteFields.upperlim, new List<Market>() { Markets.ShanghaiIndex, Markets.ShenzhenIndex } },
            { QuoteFields.lowerlim, new List<Market>() { Markets.ShanghaiIndex, Markets.ShenzhenIndex } },
        };

        public static RequestRealTimeDispatchInfo GetRealTimeDisPatchInfo(IEnumerable<Security> securities,
            IEnumerable<QuoteField> reqFields)
        {
            var ret = new RequestRealTimeDispatchInfo()
                { CacheInfos = new Dictionary<Security, Dictionary<Field, object>>(), RealTimeInfos = new List<RealTimeDispatchInfo>() };
            try
            {
                foreach (var security in securities)
                {
                    var fieldDict = new Dictionary<Field, object>();
                    foreach (var qField in reqFields)
                    {
                        // The ContainsKey check makes a field repeated in reqFields be handled
                        // once per security.
                        if (cacheQuoteFields.Contains(qField) && !fieldDict.ContainsKey(qField))
                        {
                            // Upper and lower limits for Shanghai and Shenzhen index securities
                            // are answered with NaN, never looked up.
                            if (MarketFilter.ContainsKey(qField) && MarketFilter[qField].Contains(security.Market))
                            {
                                fieldDict[qField] = double.NaN;
                                continue;
                            }

                            var val = DataPool.GetValue(security, qField);
                            // Null, DBNull and push-no-update strings are left out, so that
                            // security and field counts as a miss and is queried live below.
                            if (!IsFieldValueNullOrEmpty(val))
                            {
                                fieldDict[qField] = val;
                            }
                        }
                    }

                    // The casts in this method rely on CacheInfos having been created as a
                    // Dictionary at the top.
                    if (fieldDict.Count > 0)
                    {
                        ((Dictionary<Security, Dictionary<Field, object>>)ret.CacheInfos)[security] = fieldDict;
                    }
                }

                // One dispatch per cacheable field, listing only securities that lack it in cache.
                // E.g. A in ShanghaiIndex and B, both with names in the pool, request
                // security_name and upperlim: A gets name and NaN, B gets name, and one entry asks
                // upperlim for B alone.
                cacheQuoteFields.ForEach(p =>
                {
                    var securityList = securities.ToList();
                    var fields = new List<QuoteField>() { p };

                    foreach (var cacheInfo in (Dictionary<Security, Dictionary<Field, object>>)ret.CacheInfos)
                    {
                        if (cacheInfo.Value.Keys.Contains(p))
                        {
                            securityList.Remove(cacheInfo.Key);
                        }
                    }

                    if (securityList.Any() && reqFields.Contains(p))
                    {
                        ret.RealTimeInfos.Add(new RealTimeDispatchInfo()
                        {
                            Securities = securityList
                            , Reqfields = fields
                        });
                    }
                });

                // full_code is never dispatched on its own, since it is excluded here and is not a
                // cacheable field.
                var otherFields = reqFields.Except(cacheQuoteFields)
                    .Except(new List<QuoteField>()
                        { QuoteFields.full_code }).ToList();

                if (otherFields.Any())
                {
                    ret.RealTimeInfos.Add(new RealTimeDispatchInfo()
                    {
                        Securities = securities
                        , Reqfields = otherFields
                    });
                }

                return ret;
            }
            catch (Exception e) //捕获异常返回所有信息
            {
                Logger.Error("GetRealTimeDisPatchInfo Error: " + e.Message, true);
                // Anything added before the exception stays in ret; this entry adds a full request
                // for all securities and fields on top.
                ret.RealTimeInfos.Add(new RealTimeDispatchInfo()
                {
                    Securities = securities
                    , Reqfields = reqFields
                });
                return ret;
            }
        }

        /// <summary>
        /// Used both to skip storing empty pool values and by any caller checking a field value.
        /// </summary>
        public static bool IsFieldValueNullOrEmpty(object fieldValue)
        {
            //异常数据处理，包括转非法数据(在缓存中无需返回非法数据)
            if (fieldValue == null || fieldValue == DBNull.Value
                                   || (fieldValue is string && ((string)fieldValue).IsPushNoUpdate()))
            {
                return true;
            }

            return false;
        }
    }
}
