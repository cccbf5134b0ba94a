/*
 * Stores one value of a chosen quote field for each security, grouped by market and field, in the
 * shared cache. InitQuoteFieldAsync preloads whole markets from a sorted market list request.
 * GetQuoteFieldAsync serves the requested codes from the cache, queries only the misses in
 * realtime and writes them back under the same key. RemoveCache drops the entry for one market and
 * field. All three build their key through CacheKeyManager, so they address the same entry for a
 * given market and field.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static System.Environment;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Cache;

/// <summary>
/// 用于缓存当前日期的行情数据，用于构造WebAPI查询行情条件。与Gms上的数据无关
/// </summary>
public class CurrentQuoteFieldCache
{
    /// <summary>
    /// Upper bound on rows asked for per market in InitQuoteFieldAsync, which requests from
    /// position 0; securities beyond it are not preloaded and reach GetQuoteFieldAsync as misses.
    /// </summary>
    public const int MaxStockCount = 9999;

    private static readonly Lazy<CurrentQuoteFieldCache> _Instance = new Lazy<CurrentQuoteFieldCache>(() =>
        {
            return new CurrentQuoteFieldCache();
        }
    );

    public static CurrentQuoteFieldCache Instance => _Instance.Value;

    /// <summary>
    /// 初始化缓存
    /// </summary>
    /// <param name="dataCenter"></param>
    /// <param name="marketList"></param>
    /// <param name="expireTime"></param>
    public async Task<bool> InitQuoteFieldAsync(DataCenter dataCenter, List<Market> marketList, QuoteField field, DateTime? expireTime = null)
    {
        // Markets load concurrently, and each one's failure is caught and logged inside its own
        // task, so one bad market neither stops the others nor reaches the caller; the method
        // returns true once every task has finished.
        await Task.WhenAll(marketList.Select(async market =>
        {
            try
            {
                var dic = new Dictionary<Security, FieldValue>();
                var responses = await dataCenter.RequestMarketSecurityListV2(market, 0, MaxStockCount,
                    field, SortOrder.Descend);

                responses?.AsListDictionary()?.ForEach(p =>
                {
                    // Code and value are both read as text with TrimZeroEnd applied, and the code
                    // text alone rebuilds the Security key.
                    var fullcode = p[QuoteFields.full_code].value.ToString().TrimZeroEnd();
                    var FieldValue = p[field].value.ToString().TrimZeroEnd();
                    dic.Add(new Security(fullcode), new FieldValue(FieldValue));
                });
                
                var cacheKeyUpper = CacheKeyManager.GetV2RequestCacheKey(market,field);
                
                // The whole market dictionary is written as hash fields under one key, with the
                // optional expiry.
                CacheFactory.Cache.SetHashFieldsCache(cacheKeyUpper, dic, expireTime);
                Logger.Info($"初始化缓存成功！Market:{market.ToString()},Fild:{field.FieldID}，共{dic.Count}条。", true);
            }
            catch (Exception ex)
            {
                Logger.Error($"初始化缓存失败！Market:{market.ToString()},Fild:{field.FieldID}{NewLine}{ex.Message}{ex.StackTrace}", true);
            }
        }));
        return true;
    }

    public async Task<Dictionary<Security, FieldValue>> GetQuoteFieldAsync(DataCenter dataCenter,
        Market market, QuoteField field, List<Code> codeList)
    {
        var dic = new Dictionary<Security, FieldValue>();

        // Each code is paired with the given market to form the Security used for lookup.
        var securityList = codeList.Select(code => new Security(market, code)).ToList();

        var cacheKey = CacheKeyManager.GetV2RequestCacheKey(market, field);
        var cacheInfoList = CacheFactory.Cache.GetHashFieldListCache<Security, FieldValue>(cacheKey, securityList);
        foreach (var securitieCache in cacheInfoList)
        {
            dic.Add(securitieCache.Key, securitieCache.Value);
        }

        // Only securities absent from the cached result are sent to the data center.
        var needQueryData = securityList.Where(fullCode => !cacheInfoList.Keys.Contains(fullCode)).ToList();

        if (needQueryData != null && needQueryData.Count > 0)
        {
            var upDataDic = new Dictionary<Security, FieldValue>();
            
            // Only the one requested field is queried for the misses.
            var responseV2 = await dataCenter.RequestRealtimeV2(needQueryData, new List<QuoteField> { field });
            if (responseV2 != null)
            {
                responseV2.ToList()?.ForEach(p =>
                {
                    p.AsListDictionary().ForEach(q =>
                    {
                        var fullcode = q[QuoteFields.full_code].value.ToString().TrimZeroEnd();
                        var securityName = q[field].value.ToString().TrimZeroEnd();
                        upDataDic.Add(new Security(fullcode), new FieldValue(securityName));
                        dic.Add(new Security(fullcode), new FieldValue(securityName));
                    });
                });
            }

            // Fetched values are written back without an expiry argument, unlike
            // InitQuoteFieldAsync.
            CacheFactory.Cache.SetHashFieldsCache(cacheKey, upDataDic);
        }

        return dic;
    }

    public void RemoveCache(Market market, QuoteField field)
    {
        var cacheKey = CacheKeyManager.GetV2RequestCacheKey(market, field);
        MemCache.Instance.RemoveCache(cacheKey);
    }
}
