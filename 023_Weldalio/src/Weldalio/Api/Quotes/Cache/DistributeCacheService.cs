/*
 * Splits a quote request into values that can be answered from a local pool and the realtime
 * requests still needed. For each security, every requested cacheable field is read from DataPool;
 * upper and lower limits for index markets are filled with NaN instead. Next, each cacheable field
 * that was requested gets one realtime request for the securities that still lack it. All other
 * fields except full_code then go in one more request for every security. If anything throws, one
 * realtime request for the whole input is added instead.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel.Cache;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Cache
{
    public class DistributeCacheService
    {
        /// <summary>
        /// Only these fields are ever looked up in DataPool; any field not in this list always goes
        /// to a realtime request.
        /// </summary>
        internal static List<QuoteField> cacheFileds = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.upperlim,
            QuoteFields.lowerlim
        };

        /// <summary>
        /// For a listed field, securities in these markets get NaN without a pool lookup, so no
        /// realtime request is ever made for that field on those securities.
        /// </summary>
        private static Dictionary<QuoteField, List<Market>> limitFileds = new Dictionary<QuoteField, List<Market>>()
        {
            {QuoteFields.upperlim, new List<Market>(){Markets.ShanghaiIndex, Markets.ShenzhenIndex}},
            {QuoteFields.lowerlim, new List<Market>(){Markets.ShanghaiIndex, Markets.ShenzhenIndex}}
        };

        public static RequestRealTimeDispatchInfo GetRealTimeDisPatchInfo(IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields)
        {
            var requestRT = new RequestRealTimeDispatchInfo()
            {
                CacheInfos = new Dictionary<Security, Dictionary<Field, object>>(),
                RealTimeInfos = new List<RealTimeDispatchInfo>()
            };

            try
            {
                foreach (var security in securities)
                {
                    var cacheMap = new Dictionary<Field, object>();
                    foreach (var fieldObj in reqFields)
                    {
                        if (cacheFileds.Contains(fieldObj) == false)
                        {
                            continue;
                        }

                        // Skips a field that appears twice in reqFields.
                        if (cacheMap.ContainsKey(fieldObj))
                        {
                            continue;
                        }

                        // Example: upperlim for a ShanghaiIndex security stores NaN, while the
                        // same field for a security in another market falls through to the
                        // DataPool lookup.
                        if (limitFileds.ContainsKey(fieldObj) && limitFileds[fieldObj].Contains(security.Market))
                        {
                            cacheMap[fieldObj] = double.NaN;
                            continue;
                        }

                        var fieldValue = DataPool.GetValue(security, fieldObj);
                        // Null, DBNull and no-update strings count as missing, so the security
                        // stays in line for a realtime request for this field.
                        if (IsFieldValueNullOrEmpty(fieldValue))
                        {
                            continue;
                        }

                        cacheMap[fieldObj] = fieldValue;
                    }

                    // A security with no cached field is left out of CacheInfos altogether.
                    if (cacheMap.Count > 0)
                    {
                        requestRT.CacheInfos[security] = cacheMap;
                    }
                }

                // Example: for securities A and B with fields security_name and price, where only
                // A has a pooled name, the result is a request for {B} with [security_name]
                // followed by a request for {A, B} with [price].
                cacheFileds.ForEach(g =>
                {
                    // securities is enumerated again for each cacheable field, so the input must
                    // support being read more than once.
                    var securitiesUse = securities.ToList();
                    var ff = new List<QuoteField>()
                    {
                        g
                    };
                    foreach (var item in requestRT.CacheInfos)
                    {
                        if (item.Value.Keys.Contains(g))
                        {
                            securitiesUse.Remove(item.Key);
                        }
                    }

                    // A cacheable field that was not requested, or that every security already has
                    // cached, adds no request.
                    if (securitiesUse.Any() && reqFields.Contains(g))
                    {
                        requestRT.RealTimeInfos.Add(new RealTimeDispatchInfo()
                        {
                            Securities = securitiesUse,
                            Reqfields = ff
                        });
                    }
                });


                //listStructField add full_code,已经缓存的但还请求了full_code,需要重新设置请求full_code
                var noCachefields = reqFields.Except(cacheFileds).Except(new List<QuoteField>()
                {
                    QuoteFields.full_code
                }).ToList();

                // Except also drops duplicate fields. full_code never goes into this request, so a
                // request made only of cacheable fields and full_code adds nothing here.
                if (noCachefields.Any())
                {
                    requestRT.RealTimeInfos.Add(new RealTimeDispatchInfo()
                    {
                        Securities = securities,
                        Reqfields = noCachefields
                    });
                }

                return requestRT;
            }
            catch (Exception e)
            {
                // Entries added to CacheInfos and RealTimeInfos before the exception are kept
                // alongside the full fallback request.
                Logger.Error(nameof(DistributeCacheService) + e.Message, true);

                requestRT.RealTimeInfos.Add(new RealTimeDispatchInfo()
                {
                    Securities = securities,
                    Reqfields = reqFields
                });

                return requestRT;
            }
        }

        /// <summary>
        /// NaN and other non-null values count as present; strings count as missing only when
        /// IsPushNoUpdate returns true for them.
        /// </summary>
        public static bool IsFieldValueNullOrEmpty(object fieldValue)
        {
            if (fieldValue == null || fieldValue == DBNull.Value)
            {
                return true;
            }

            if (fieldValue is string value && value.IsPushNoUpdate())
            {
                return true;
            }

            return false;
        }
    }
}
