/*
 * Holds a fixed two-way mapping between quote fields and ops indicators, built once when the class
 * initializes. Lookup in either direction is a dictionary key lookup.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>
    /// 运维指标 key 与 QuoteField 的映射表（基于 ops-indicator.md 文档四.A 字段映射通知）
    /// 注意：VI(历史波动率基础) 在 optioncalc 协议中对应 Volatility，而非 AveShareVolume，后者为沪深账户“均手数(成交均量)”字段。
    /// </summary>
    public static class OpsIndicatorMapper
    {
        public static readonly ImmutableDictionary<QuoteField, OpsIndicator> QuoteFieldToIndicator = new Dictionary<QuoteField, OpsIndicator>
        {
            [QuoteFields.VolatilityField] = OpsIndicator.Hisvdx,
            [QuoteFields.ImpliedVolatilityField] = OpsIndicator.Ivix,
            [QuoteFields.DELTAField] = OpsIndicator.Delta,
            [QuoteFields.GAMMAField] = OpsIndicator.Gamma,
            [QuoteFields.VEGAField] = OpsIndicator.Vega,
            [QuoteFields.THETAField] = OpsIndicator.Theta,
            [QuoteFields.RHOField] = OpsIndicator.Rho,
            [QuoteFields.TLRField] = OpsIndicator.Rlvra,
            [QuoteFields.LRField] = OpsIndicator.GearRatio,
            [QuoteFields.PRField] = OpsIndicator.PremiumRate,
            [QuoteFields.TPField] = OpsIndicator.TheoryPrice,
            [QuoteFields.TVField] = OpsIndicator.TimeValue,
            [QuoteFields.INVField] = OpsIndicator.IntrinsicValue
        }.ToImmutableDictionary();

        /// <summary>
        /// Built by swapping keys and values, so each indicator may appear only once in the table
        /// above; mapping a second field to an indicator already used would make
        /// ToImmutableDictionary throw during type initialization.
        /// </summary>
        public static readonly ImmutableDictionary<OpsIndicator, QuoteField> IndicatorToQuoteField =
            QuoteFieldToIndicator.ToImmutableDictionary(kv => kv.Value, kv => kv.Key);
    }
}
