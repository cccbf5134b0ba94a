/*
 * Converts a trade-tick update into a compact dictionary of latest price, current volume, time and
 * any other requested quote fields. The update is dropped, with TransResult set to null, when no
 * data accessor is set, when TradeTypeFilter rejects the record, or when extraction yields
 * nothing; otherwise the extracted dictionary becomes the result. Price and volume are read from
 * the snapshot's LatestPrice, LatestVolume and IsPriceChanged rather than from the raw values for
 * those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Microsoft.Extensions.Logging;
using Weldalio.SnapFlux.Filters;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// 成交明细数据转码器
    /// 负责处理成交明细数据的转码处理
    /// </summary>
    public class TickDataTranscoder : BaseTranscoder
    {
        private readonly TradeTypeFilter _tradeTypeFilter;

        public override DataType SupportedType => DataType.TickData;

        public TickDataTranscoder(
            IDataAccessor dataAccessor = null,
            ILogger<SnapFluxManager> logger = null)
            : base(dataAccessor, logger)
        {
            // Built here with this transcoder's logger.
            _tradeTypeFilter = new TradeTypeFilter(logger);
        }

        /// <summary>
        /// 同步执行转码
        /// </summary>
        protected override void ExecuteTranscodeSync(TranscodeContext context)
        {
            _logger?.LogDebug("处理明细数据转码: {SecurityCode}, Market={Market}",
                context.Security.Code, context.Security.Market);

            // 1. 验证数据访问对象
            if (_dataAccessor == null)
            {
                _logger?.LogError("处理明细数据转码失败: 缺少IDataAccessor对象");
                context.TransResult = null;
                return;
            }

            // 2. 使用 TradeTypeFilter 过滤盘前/盘后成交记录
            // Fields 中包含 Stock_Trade_Type，表示成交类型
            // 盘前/盘后的 Trade_Type (6|102) 不应该被转码，因为不影响收盘价
            if (_tradeTypeFilter.ShouldFilter(context.Security, context.Values))
            {
                _logger?.LogDebug($"美股盘前/盘后成交明细被过滤: {context.Security.Code}");
                context.TransResult = null;
                return;
            }

            // 3. 提取成交明细数据
            var tickData = ExtractTickData(context);

            // A null here covers a missing latest price, an unchanged price with a double.MinValue
            // volume, and any exception raised during extraction.
            if (tickData == null)
            {
                _logger?.LogDebug($"无法提取有效的成交明细数据: {context.Security.Code}");
                context.TransResult = null;
                return;
            }

            // 4. 存储转码结果到TranscodeContext
            context.TransResult = tickData;
        }

        /// <summary>
        /// 提取成交明细数据
        /// </summary>
        private Dictionary<QuoteField, object> ExtractTickData(TranscodeContext context)
        {
            try
            {
                // Views context.Values through IDictionary; any exception below is logged and
                // turned into a null result.
                var values = context.Values as IDictionary<QuoteField, object>;
                
                // 成交明细必须包含最新价
                if (!values.ContainsKey(QuoteFields.latest))
                {
                    return null;
                }
                //盘中快照价(latest)未刷新，且现手已经是-1.79E+308(double.MinValue)时，就去掉这笔“现手”，不影响行情展示。
                if (!context.Snapshot.IsPriceChanged && context.Snapshot.LatestVolume.HasValue && context.Snapshot.LatestVolume.Equals(double.MinValue))
                {
                    // Example: if the price is unchanged and the volume is double.MinValue, no
                    // tick is produced; if the price changed with that same volume, the tick is
                    // kept without a volume entry.
                    return null;
                }

                var tickData = new Dictionary<QuoteField, object>();

                // 添加最新价（必须）
                tickData[QuoteFields.latest] = context.Snapshot?.LatestPrice ?? double.NaN;
                
                if (context.Snapshot.LatestVolume.HasValue && !context.Snapshot.LatestVolume.Equals(double.MinValue))
                {
                    // A double.MinValue volume is treated as missing and left out rather than
                    // stored.
                    tickData[QuoteFields.latest_transaction_volume] = context.Snapshot.LatestVolume;
                }
                // 添加时间
                tickData[QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(context.Time);

                // 添加其他相关字段
                if (context.Fields != null && context.Fields.Any())
                {
                    foreach (var field in context.Fields)
                    {
                        if (field is QuoteField quoteField)
                        {
                            // Extra fields never overwrite the price, volume or time set above,
                            // and only QuoteField entries present in the update are copied.
                            if (!tickData.ContainsKey(quoteField) && values.TryGetValue(quoteField, out var value))
                            {
                                tickData[quoteField] = value;
                            }
                        }
                    }
                }

                // 设置转码结果
                context.TransResult = tickData;

                return tickData;
            }
            catch (Exception ex)
            {
                _logger?.LogError("提取成交明细数据失败: " + ex.Message);
                return null;
            }
        }
    }
}
