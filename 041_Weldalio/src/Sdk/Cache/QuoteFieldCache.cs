/*
 * Caches one quote field's value per security in a static dictionary that every caller shares and
 * that is read and written only under one lock. GetQuoteFieldCache reads the cache first and sends
 * the securities with no usable value to RequestQuoteFiledAsync. It then reads the cache again and
 * fills whatever is still missing with the security's name from the name cache.
 * RequestQuoteFiledAsync requests realtime data for the field and merges each returned security's
 * fields into the cache, logging any failure instead of throwing. The lazily created instance
 * holds no state of its own.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Cache
{
    /// <summary>
    /// 行情数据缓存
    /// </summary>
    public class QuoteFieldCache
    {
        /// <summary>
        /// 股票最大数量
        /// </summary>
        public const int MaxStockCount = 9999;
        /// <summary>
        /// 行情某一项数据缓存信息
        /// </summary>
        private static readonly Lazy<QuoteFieldCache> _Instance = new Lazy<QuoteFieldCache>(() => { return new QuoteFieldCache(); });
        /// <summary>
        /// Lazy gives one instance; the static cache dictionary is shared by all callers and is
        /// accessed under a lock.
        /// </summary>
        public static QuoteFieldCache Instance { get => _Instance.Value; }
        /// <summary>
        /// 缓存
        /// </summary>
        private static Dictionary<Security, Dictionary<Field, object>> FieldCache = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// Guards every read and write of FieldCache; the await in GetQuoteFieldCache sits between
        /// two locked passes, because a lock cannot span an await.
        /// </summary>
        private static readonly object FieldCacheLock = new object();
        /// <summary>
        /// 获取行情项缓存，需要先订阅，异步
        /// </summary>
        /// <param name="field"></param>
        /// <param name="securityList"></param>
        /// <returns></returns>
        public async Task<Dictionary<Security, object>> GetQuoteFieldCache(QuoteField field, List<Security> securityList)
        {
            // Gets one entry per distinct input security: a cached value, a freshly requested
            // value, or the security name as a fallback.
            var dicSecurity = new Dictionary<Security, object>();
            // 记录没有缓存值的证券
            var noCacheSecurityList = new List<Security>();
            var noRequestSecurityList = new List<Security>();
            // 先尝试从缓存中获取，如果缓存值不为空，则认为缓存可用
            lock (FieldCacheLock)
            foreach (var item in securityList)
            {
                // A cached value whose string form is empty counts as missing, so it is requested
                // again.
                if (FieldCache.TryGetValue(item, out var dicField) && dicField.TryGetValue(field, out var value) &&!string.IsNullOrEmpty(value.ToString()))
                {
                    dicSecurity[item] = value;
                }
                else
                {
                    noCacheSecurityList.Add(item);
                }
            }
            // 如果存在未缓存的证券，则请求行情数据
            if (noCacheSecurityList.Count > 0)
            {
                // 需要从行情请求数据
                await RequestQuoteFiledAsync(field, noCacheSecurityList);
                // 再次进行判断，判断是否利用行情信息
                lock (FieldCacheLock)
                foreach (var item in noCacheSecurityList)
                {
                    // This pass does not test for an empty string, so an empty value stored by the
                    // request is returned as it is rather than replaced by the name.
                    if (FieldCache.TryGetValue(item, out var dicField) && dicField.TryGetValue(field, out var value))
                    {
                        dicSecurity[item] = value;
                    }
                    else
                    {
                        noRequestSecurityList.Add(item);
                    }
                }
            }
            // 还存在没有请求到行情数据的证券，则用证券名称填充
            if (noRequestSecurityList.Count > 0)
            {
                // Example: for A (cached), B (returned by the request) and C (absent from the
                // reply), the result maps A to its cached value, B to the new value and C to its
                // security name.
                foreach (var item in noRequestSecurityList)
                {
                    // 从名称缓存查询，并填充值
                    var stockName = Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(item, Weldalio.Sdk.StockNameType.SecurityName);
                    dicSecurity[item] = stockName;
                }
            }
            return dicSecurity;
        }
        /// <summary>
        /// 请求行情数据，用于填充缓存
        /// </summary>
        /// <param name="field"></param>
        /// <param name="securityList"></param>
        /// <returns></returns>
        public async Task RequestQuoteFiledAsync(QuoteField field, List<Security> securityList)
        {
            try
            {
                var responder = await Weldalio.Sdk.NewProtocol.DataCenter
                    .RequestRealtimeV2(securityList, new List<QuoteField>()
                    { field });
                RealtimeReplyData data = new RealtimeReplyData(responder, new List<QuoteField>(){
                    QuoteFields.security_name});
                if (data.data != null)
                {
                    // 获取行情数据
                    lock (FieldCacheLock)
                    foreach (var item in data.data.Keys)
                    {
                        //如果之前有缓存信息，则从中更新缓存
                        if (FieldCache.TryGetValue(item, out var dicField))
                        {
                            // Overwrites only the fields in the reply and keeps any other fields
                            // already cached for this security.
                            foreach (var fieldKey in data.data[item].Keys)
                            {
                                dicField[fieldKey] = data.data[item][fieldKey];
                            }
                        }
                        // 如果之前没有缓存值，则直接刷新
                        else
                        {
                            // Stores the reply's inner dictionary object itself, so later merges
                            // for this security write into that same instance.
                            FieldCache.Add(item, data.data[item]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                // Failures are logged with the field id and swallowed, so GetQuoteFieldCache
                // carries on to its second pass and the name fallback.
                Weldalio.Util.LogHelper.Quote.LogError($"RequestQuoteFiledAsyncError,Fild:{field.FieldID},{ex.Message}");
            }
        }
    }
}
