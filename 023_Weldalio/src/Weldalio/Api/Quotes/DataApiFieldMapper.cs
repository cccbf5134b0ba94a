/*
 * Translates between quote fields and data-API fields using one static forward table and a reverse
 * table derived from it once. Because DataApiField is used wherever a QuoteField is expected, a
 * data-API field can pass straight through either direction. The single and batch mapping methods
 * share the same lookup. Unmapped inputs yield null going forward and the input itself going back.
 * CanMap and the two key enumerations expose what the tables contain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes
{
    /// <summary>
    /// 数据API字段映射器
    /// 用于将行情收取字段映射为数据API字段
    /// </summary>
    public class DataApiFieldMapper
    {
        /// <summary>
        /// 行情字段到数据API字段的映射表
        /// </summary>
        private static readonly Dictionary<QuoteField, DataApiField> _fieldMapping = new Dictionary<QuoteField, DataApiField>
        {
            // 价格字段映射
            { QuoteFields.open, DataApiFields.OpenPrice },
            { QuoteFields.high, DataApiFields.HighPrice },
            { QuoteFields.low, DataApiFields.LowPrice },
            { QuoteFields.close, DataApiFields.ClosePrice },

            // 交易量和金额映射
            { QuoteFields.transaction_volume, DataApiFields.Volume },
            { QuoteFields.transaction_amount, DataApiFields.Turnover },

            // 涨跌幅映射
            { QuoteFields.rise_percentage, DataApiFields.PriceChangeRatio },

            // 换手率映射
            { QuoteFields.turnover_rate, DataApiFields.TurnoverRatio },
            { QuoteFields.real_turnover_rate, DataApiFields.TurnoverRatioReal },

            // 振幅映射
            { QuoteFields.amplitude, DataApiFields.PriceAmplitudeRatio },

            // 量比映射
            { QuoteFields.volume_ratio, DataApiFields.VolumeRatio },

            // 市值映射
            { QuoteFields.market_capitalization, DataApiFields.TotalMarketValue }, // 总市值
            { QuoteFields.LTSZ, DataApiFields.FlowMarketValue }, // 流通市值

            // 涨停相关映射
            { QuoteFields.RiseLimitState, DataApiFields.BoardsUpForDays }, // 连板数
            { QuoteFields.DDE_MONEY, DataApiFields.MainNetInflow }, // 主力净流入

            // 涨跌家数映射
            { QuoteFields.rise_count, DataApiFields.RiseCount },
            { QuoteFields.fall_count, DataApiFields.FallCount },

            // 涨停家数映射
            { QuoteFields.rise_limit_count, DataApiFields.LimitUpNum },

            // 分红比例映射
            { QuoteFields.PMGXL, DataApiFields.DividendRatio },

            // 多日涨跌幅映射
            { QuoteFields.ZHANGDIFU_5D, DataApiFields.PriceChangeRatio5D },
            { QuoteFields.ZHANGDIFU_10D, DataApiFields.PriceChangeRatio10D },
            { QuoteFields.ZHANGDIFU_20D, DataApiFields.PriceChangeRatio20D }
        };

        /// <summary>
        /// 反向映射表：数据API字段到行情字段的映射
        /// </summary>
        private static readonly Dictionary<DataApiField, QuoteField> _reverseFieldMapping;

        static DataApiFieldMapper()
        {
            // Runs once before first use, after the forward table's initializer, so the forward
            // entries are already present here.
            _reverseFieldMapping = new Dictionary<DataApiField, QuoteField>();

            // 构建反向映射表
            foreach (var kvp in _fieldMapping)
            {
                // When several quote fields map to the same DataApiField, only the first one
                // enumerated is kept and later ones are ignored instead of throwing on a duplicate
                // key.
                if (!_reverseFieldMapping.ContainsKey(kvp.Value))
                {
                    _reverseFieldMapping[kvp.Value] = kvp.Key;
                }
            }
        }

        /// <summary>
        /// 将行情字段映射为数据API字段
        /// </summary>
        /// <param name="quoteField">行情字段</param>
        /// <returns>对应的数据API字段，如果没有映射则返回null</returns>
        public static DataApiField MapToDataApiField(QuoteField quoteField)
        {
            // 如果传入的是DataApiField类型，直接返回
            if (quoteField is DataApiField)
            {
                // Pass-through: a DataApiField handed in as a QuoteField is returned unchanged,
                // even if it is not a value in the table.
                return quoteField as DataApiField;
            }

            // An unmapped field yields null; a null argument skips the type check and reaches
            // TryGetValue, which throws ArgumentNullException.
            return _fieldMapping.TryGetValue(quoteField, out var dataApiField) ? dataApiField : null;
        }

        /// <summary>
        /// 将数据API字段映射回行情字段
        /// </summary>
        /// <param name="dataApiField">数据API字段</param>
        /// <returns>对应的行情字段，如果没有映射则返回DataApiField本身</returns>
        public static QuoteField MapToQuoteField(DataApiField dataApiField)
        {
            // Falls back to the DataApiField itself, which is valid because DataApiField is a
            // QuoteField; this means the call never returns null for a non-null argument.
            return _reverseFieldMapping.TryGetValue(dataApiField, out var quoteField) ? quoteField : dataApiField;
        }

        /// <summary>
        /// 批量映射行情字段集合到数据API字段集合
        /// </summary>
        /// <param name="quoteFields">行情字段集合</param>
        /// <returns>对应的数据API字段集合</returns>
        public static List<DataApiField> MapToDataApiFields(IEnumerable<QuoteField> quoteFields)
        {
            var result = new List<DataApiField>();
            foreach (var quoteField in quoteFields)
            {
                var dataApiField = MapToDataApiField(quoteField);
                // Drops unmapped fields and removes duplicates using List.Contains. For example,
                // [open, OpenPrice, close, an unmapped field] yields [OpenPrice, ClosePrice]: open
                // maps to OpenPrice, the direct OpenPrice is skipped as a duplicate, close maps to
                // ClosePrice, and the unmapped field maps to null and is dropped.
                if (dataApiField != null && !result.Contains(dataApiField))
                {
                    result.Add(dataApiField);
                }
            }
            // Order follows the first appearance in the input; an empty input returns an empty
            // list, not null.
            return result;
        }

        /// <summary>
        /// 检查是否有对应的数据API字段映射
        /// </summary>
        /// <param name="quoteField">行情字段</param>
        /// <returns>是否有映射关系</returns>
        public static bool CanMap(QuoteField quoteField)
        {
            // Checks only the forward table, so a DataApiField that MapToDataApiField would pass
            // straight through reports false unless it is itself a key.
            return _fieldMapping.ContainsKey(quoteField);
        }

        /// <summary>
        /// 获取所有支持映射的行情字段
        /// </summary>
        /// <returns>支持映射的行情字段集合</returns>
        public static IEnumerable<QuoteField> GetMappableQuoteFields()
        {
            // Returns the dictionary's live key collection rather than a copy.
            return _fieldMapping.Keys;
        }

        /// <summary>
        /// 获取所有数据API字段
        /// </summary>
        /// <returns>所有数据API字段集合</returns>
        public static IEnumerable<DataApiField> GetMappableDataApiFields()
        {
            // These are the distinct values of the forward table, since the reverse table was
            // built from them.
            return _reverseFieldMapping.Keys;
        }
    }
}
