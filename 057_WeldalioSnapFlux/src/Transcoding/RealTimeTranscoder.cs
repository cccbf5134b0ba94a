/*
 * Reconciles an incoming real-time quote with the values cached in the data pool for the same
 * security. It fetches cached values for exactly the incoming fields and drops the whole update
 * when total and current volume both equal the cache. It then walks the incoming fields:
 * placeholder values (empty strings and double.MinValue) are replaced from the cache, while real
 * values overwrite the cached copy, with the latest-price change recorded on the snapshot before
 * that overwrite. An empty current volume is then filled according to that price-change flag, the
 * cache dictionary is merged back into the pool, and the same dictionary becomes TransResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Microsoft.Extensions.Logging;
using Weldalio.MarketData.Models;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// 实时行情数据转码器
    /// 负责处理实时行情数据的转码处理
    /// </summary>
    public class RealTimeTranscoder : BaseTranscoder
    {
        public override DataType SupportedType => DataType.RealTime;

        public override int Priority => -1; // 实时行情数据转码优先级最高

        private List<string> _usaMarkets = new List<string>
        {
            "184",   // 纳斯达克
            "168",   // 纳斯达克使用美元
            "200",   // 纽约证券交易所
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public RealTimeTranscoder(
            IDataAccessor dataAccessor = null,
            ILogger<SnapFluxManager> logger = null)
            : base(dataAccessor, logger)
        {
        }

        /// <summary>
        /// 同步执行转码
        /// </summary>
        ///
        /// 新增量数据 【快照】
        ///
        /// eg： Latest	"311.2"	object {double}
        ///      Latest_Price_Last_Close	"309.16"	object {double}
        ///      Latest_Price_Open	"308.355"	object {double}
        ///      Latest_Transaction_Volume	"96700"	object {double}
        ///      Opening_Price	"308.355"	object {double}
        ///      Price_Last_Close	"309.16"	object {double}
        ///      Prices	"312.15,307.47,308.10,313.71,311.20"	object {string}
        ///      Transaction_Volume	"884093100"	object {double}
        ///
        /// 合并已有的数据
        protected override void ExecuteTranscodeSync(TranscodeContext context)
        {
            // 1. 记录日志
            _logger?.LogDebug("处理实时行情转码: {SecurityCode}", context.Security.Code);

            // 2. 验证
            if (_dataAccessor == null)
            {
                // Without a data accessor there is no cache to read or merge into, so the context
                // ends with a null result.
                _logger?.LogError("处理实时行情转码: 缺少IDataAccess对象");
                context.TransResult = null;
                return;
            }

            var market = context.Security.Market.ParentMarket.OldIdOrNewMarket;
            var covertProvider = _dataAccessor.ToolsProviders.CovertProvider;
            // Only the keys present in this update are requested from the pool, so cachedData
            // reflects the previous values of these fields.
            var quoteFields = context.Values.Keys.ToList();
            
            // 1. 获取缓存数据
            // 批量获取安全对象的字段对象
            var cachedData = _dataAccessor.DataProviders.DataPoolProvider.GetFieldObjects(
                context.Security, quoteFields, null);

            /// 各数据提供方发布行情时，无论快照是否刷新都会带上“总手”值；未刷新就发成上一次的数值（注意 NaN 时按有效值下发），造成停盘、收盘后已出现的跳动。
            /// 总手量有效值作为“现手”且与上一次总手量一致时，将其过滤掉
            // 总手、现手均存在
            if (context.Values.TryGetValue(QuoteFields.transaction_volume, out var totalVolumeObj) &&
                context.Values.TryGetValue(QuoteFields.latest_transaction_volume, out var currentVolumeObj))
            {
                // 类型安全检查
                if (totalVolumeObj is double totalVolume && totalVolume > 0 &&
                    currentVolumeObj is double currentVolume && currentVolume > 0)
                {
                    // 获取缓存数据中的总手、现手
                    // 如果总手、现手都未变化，则过滤掉
                    // 缓存数据
                    var hasCachedTotal = cachedData.TryGetValue(QuoteFields.transaction_volume, out var cachedTotalVolumeObj);
                    // Duplicate detection needs both incoming volumes to be positive doubles and
                    // both cached volumes to be doubles; an incoming NaN or zero skips it.
                    // Example: an incoming total of 884093100 and current volume of 96700 that
                    // match the cache exactly drop the update.
                    var hasCachedCurrent = cachedData.TryGetValue(QuoteFields.latest_transaction_volume, out var cachedCurrentVolumeObj);
                    if (hasCachedTotal && hasCachedCurrent &&
                        cachedTotalVolumeObj is double cachedTotalVolume &&
                        cachedCurrentVolumeObj is double cachedCurrentVolume)
                    {
                        // 总手和现手都与缓存完全相同 - 数据无变化，跳过转码避免重复转码
                        if (totalVolume == cachedTotalVolume && currentVolume == cachedCurrentVolume)
                        {
                            // The level check avoids building the interpolated message when debug
                            // logging is off.
                            if (_logger?.IsEnabled(LogLevel.Debug) == true)
                            {
                                _logger.LogDebug($"过滤重复数据: {context.Security.Code}, 总手={totalVolume}, 现手={currentVolume}");
                            }
                            // Returning here skips the merge, so the pool keeps its existing
                            // values for this update.
                            context.TransResult = null;
                            return;
                        }
                    }
                }
            }

            // 3. 遍历新增数据
            foreach (var valuePair in context.Values)
            {
                // 判断数据是否发生变化
                if(IsValueNochanged(valuePair))
                {
                    // （美股）ＸＸＸＸＸ　时间段中，数据为空的点不显示
                    if (valuePair.Value.Equals(double.NaN) && _usaMarkets.Equals(context.Security.Market.OldIdOrNewMarket))
                    {
                        // 判断当前时间是否是美股交易日 (美股的nan数值不显示)
                        var isMarketClosed = IsMarketClosed(context.Security);
                        if (isMarketClosed)
                        {
                            continue;
                        }
                    }
                    
                    // 数据未发生变化，从缓存中获取
                    if (cachedData.TryGetValue(valuePair.Key, out var cachedValue))
                    {
                        // A placeholder is swapped for the cached value in context.Values; when
                        // the cache has no entry for the key, the placeholder stays as it was.
                        context.Values[valuePair.Key] = cachedValue;
                        // 更新最新价
                        if (Equals(valuePair.Key, QuoteFields.latest))
                        {
                            // A cached latest price that is not a double sets the snapshot price
                            // to NaN.
                            context.Snapshot.LatestPrice = cachedValue is double cachedPrice ? cachedPrice : double.NaN;
                        }
                    }
                }
                else
                {
                    // 存储最新价可能存在缺失
                    if (Equals(valuePair.Key, QuoteFields.latest))
                    {
                        // This must run before the cache is overwritten on the next line, because
                        // it compares the incoming price with the cached one.
                        context.Snapshot.IsPriceChanged = IslatestPriceChanged(context, cachedData);
                    }
                    // Real values, including 0.0 and NaN, overwrite the cached copy that is later
                    // merged and returned.
                    cachedData[valuePair.Key] = valuePair.Value;
                }
            }

            // 处理现手为空的情况：根据最新价是否变化决定现手值
            HandleLatestVolumeWhenEmpty(context, cachedData);

            //合并数据到存储
            _dataAccessor.DataProviders.DataPoolProvider.MergeDataTable(context.Security, cachedData, true);

            // 4. 存储转码结果到TranscodeContext
            context.TransResult = cachedData;
        }


        /// <summary>
        /// 判断数据是否发生变化（需要从缓存获取的数据）
        /// 注意：(double) 0.0 不属于未改变的数据
        /// </summary>
        private static bool IsValueNochanged(KeyValuePair<QuoteField, object> valuePair)
        {
            // 1. 空字符串视为未改变
            if (valuePair.Value is string strValue && string.IsNullOrEmpty(strValue))
            {
                // Only string values qualify here. A null value fails this pattern and counts as
                // changed below, because the null-conditional comparison does not yield true.
                return true;
            }

            // 2. double.MinValue视为未改变
            // 注意：(double) 0.0 不等于 double.MinValue，因此不会被误判
            return valuePair.Value?.Equals(double.MinValue) == true;
        }

        /// <summary>
        /// 处理现手为空的情况：根据最新价是否变化决定现手值
        /// 只有在明确知道最新价没有变化时，才将现手设置为0
        /// 否则保持空值，矫正模块会根据具体逻辑决定是否修正
        /// </summary>
        private void HandleLatestVolumeWhenEmpty(TranscodeContext context, Dictionary<Field, object> sourceData)
        {
            // The flag is set during the field loop only when the update carried a latest price;
            // otherwise it keeps whatever the snapshot already held.
            bool isPriceChanged = context.Snapshot.IsPriceChanged;

            // 检查现手是否为空（null或空值）
            bool isVolumeEmpty = false;
            // An absent or null entry counts as empty, a double counts as empty when it is NaN or
            // 0, and a value of any other type counts as filled.
            if (context.Values.TryGetValue(QuoteFields.latest_transaction_volume, out var volumeObj) && volumeObj != null)
            {
                if (volumeObj is double v)
                {
                    isVolumeEmpty = double.IsNaN(v) || v == 0;
                }
            }
            else
            {
                // 字段不存在或为null，视为空
                isVolumeEmpty = true;
            }

            // 只在现手为空时处理
            if (!isVolumeEmpty)
            {
                return;
            }

            // 根据最新价变化情况决定现手值
            if (isPriceChanged)
            {
                // 最新价发生变化，说明有新成交，将现手设置为0
                context.Values[QuoteFields.latest_transaction_volume] = 0.0;
                // Both dictionaries are written because sourceData is the cache that
                // ExecuteTranscodeSync merges into the pool and returns.
                sourceData[QuoteFields.latest_transaction_volume] = 0.0;
                _logger?.LogDebug($"现手为空且最新价变化，设置现手为0: {context.Security.Code}, 最新价={context.Snapshot.LatestPrice}");
            }
            else
            {
                // 最新价未变化，保持现手为空
                // 矫正模块会根据具体逻辑决定是否需要修正
                if (context.Values.ContainsKey(QuoteFields.latest_transaction_volume))
                {
                    // 保持现手为空（通过将值设置为 double.NaN）
                    context.Values[QuoteFields.latest_transaction_volume] = double.NaN;
                    // When the key is absent from the update nothing is written, so the cache
                    // keeps its previous current volume.
                    sourceData[QuoteFields.latest_transaction_volume] = double.NaN;
                }
                _logger?.LogDebug($"现手为空且最新价未变化，设置现手为空: {context.Security.Code}");
            }
        }

        /// <summary>
        /// 判断最新价格是否变化
        /// 注意：(double) 0.0 不属于未改变的数据
        /// 只有明确知道最新价没有变化时才返回false
        /// </summary>
        private static bool IslatestPriceChanged(TranscodeContext context, Dictionary<Field, object> sourceData)
        {
            // Starts false, so a missing, non-double or NaN incoming price reports no change. For
            // example, 311.2 against a cached 309.16 gives true, and so does any price when the
            // cache has no double latest price.
            bool isPriceChanged = false;
            
            // 1. 获取转码后的最新价
            if (context.Values.TryGetValue(QuoteFields.latest, out var latestPrice))
            {
                // 类型安全检查和比较
                if (latestPrice is double transPrice)
                {
                    // 非NaN时比较价格
                    if (!double.IsNaN(transPrice))
                    {
                        // 比较缓存最新价
                        if (sourceData.TryGetValue(QuoteFields.latest, out var cachedPrice) && 
                            cachedPrice is double latestPrice1)
                        {
                            // 价格发生变化
                            isPriceChanged = !transPrice.Equals(latestPrice1);
                        }
                        else
                        {
                            // 缓存中不存在
                            isPriceChanged = true;
                        }
                    }
                }
            }

            return isPriceChanged;
        }

        /// <summary>
        /// Compares a time with the close time from MarketDataService; when no close time is known,
        /// the market counts as open.
        /// </summary>
        public bool IsMarketClosed(Security security, DateTime? currentTime = null)
        {
            var closeTime = MarketDataService.Instance.GetCloseTime(security);
            if (!closeTime.HasValue) return false;// 无市场时间数据默认返回false
            
            // Defaults to the current UTC time, and callers may pass a specific time instead.
            var checkTime = currentTime ?? DateTime.UtcNow;
            return checkTime > closeTime.Value;
        }
    }
}
