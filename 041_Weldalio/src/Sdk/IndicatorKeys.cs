/*
 * Holds the string keys that name chart indicator packs, grouped under comments for each chart
 * view, for lookups by exact value. Every member is a static readonly string and the constructor
 * does nothing, so an instance carries no data. Five members are second names for another key and
 * share its value, so either name matches the same pack. A member's name and its value often
 * differ in case, spelling or language, and only the value counts at run time.
 */
namespace Weldalio.Sdk
{
    public class IndicatorKeys
    {
        /// <summary>
        /// Empty because there is no instance state; the static fields are set by their
        /// initializers, in the order they appear, before first use of the type.
        /// </summary>
        public IndicatorKeys()
        {
        }

        // MainWindowsAF
        public static readonly string VolumePack = "VolumePack";
        public static readonly string TrendAndMaPack = "TrendAndMaPack";

        public static readonly string PositionPack = "PositionPack";
        /// <summary>
        /// The value keeps the spelling "Yestoday" while the member name says Yesterday; lookups
        /// compare the value, so changing the string would stop matching packs already keyed by it.
        /// </summary>
        public static readonly string YesterdayVolumePack = "YestodayVolumePack";
        public static readonly string BeatPack = "BeatPack";
        public static readonly string MacdPack = "MacdPack";
        public static readonly string KdjPack = "KdjPack";
        public static readonly string RsiPack = "RsiPack";

        /// <summary>
        /// 期指分线量
        /// </summary>
        public static readonly string FutureQZXVolumePack = "FutureQZXVolumePack";

        public static readonly string Trend9ZhuanPack = "Trend9ZhuanPack";

        /// <summary>
        /// 分笔大单
        /// </summary>
        public static readonly string BigVolumePack = "BigVolumePack";

        /// <summary>
        /// TASVolumePack and CandleTASVolumePack hold separate values, one per chart view, so a
        /// pack registered under one is not found under the other.
        /// </summary>
        public static readonly string TASVolumePack = "TASVolumePack";

        // CandleDetailAF
        public static readonly string CandlePack = "CandlePack";
        /// <summary>
        /// These two values are lower case with underscores, and CandleOBVPack's value adds an
        /// underscore. Keys should come from these members, not from text built out of the member
        /// names.
        /// </summary>
        public static readonly string CandleVolumePack = "candle_volume_pack";
        public static readonly string CandleAmountPack = "candle_amount_pack";
        public static readonly string CandleMacdPack = "CandleMacdPack";
        public static readonly string CandleKdjPack = "CandleKdjPack";
        public static readonly string CandleBollPack = "CandleBollPack";
        public static readonly string Candle9ZhuanPack = "Candle9ZhuanPack";
        public static readonly string CandleBbiPack = "CandleBbiPack";
        public static readonly string CandleRsiPack = "CandleRsiPack";
        public static readonly string CandleBiasPack = "CandleBiasPack";
        public static readonly string CandleExpmaPack = "CandleExpmaPack";
        public static readonly string CandleWrPack = "CandleWrPack";
        public static readonly string CandleAsiPack = "CandleAsiPack";
        public static readonly string CandleVrPack = "CandleVrPack";
        public static readonly string CandleCciPack = "CandleCciPack";
        public static readonly string CandleEnePack = "CandleEnePack";
        public static readonly string CandleDkxPack = "CandleDkxPack";
        public static readonly string CandleDmiPack = "CandleDmiPack";
        public static readonly string CandlePositionPack = "CandlePositionPack";

        public static readonly string CandleMaPack = "CandleMaPack";
        public static readonly string CandleOBVPack = "CandleOBV_Pack";
        public static readonly string CandleLgtPositionPack = "CandleLgtPositionPack";
        public static readonly string CandleLgtMoneyPack = "CandleLgtMoneyPack";
        public static readonly string CandleFutureQZXPack = "CandleFutureQZXPack";
        public static readonly string CandleWuXianPuPack = "CandleWuXianPuPack";
        /// <summary>
        /// The same pack under the older key name that the default indicator lists and the
        /// parameter table use: add_to_main_chart builds the five-line pack from "CandleWuXianPuPack".
        /// </summary>
        public static readonly string CandleWuXianPu = CandleWuXianPuPack;
        /// <summary>
        /// The older names of four keys above, which the chart groups and handlers still use.
        /// </summary>
        public static readonly string YestodayVolumePack = YesterdayVolumePack;
        /// <summary>
        /// These aliases rely on static field initializers running in textual order. Each is set
        /// after the field it copies, so it gets that field's value; moved above its source, it
        /// would read null.
        /// </summary>
        public static readonly string candle_volume_pack = CandleVolumePack;
        public static readonly string candle_amount_pack = CandleAmountPack;
        public static readonly string CandleOBV_Pack = CandleOBVPack;
        /// <summary>
        /// Keys of the main-force and level-2 capital packs, as the chart widget builds the packs
        /// from them (the level-2 formula list names the last two as well).
        /// </summary>
        public static readonly string CandleMainPack = "CandleMainPack";
        public static readonly string CandleCapitalWarehousePack = "CandleCapitalWarehousePack";
        public static readonly string CandleFundBarginHuntingPack = "CandleFundBarginHuntingPack";
        public static readonly string CandleBasisPack = "CandleBasisPack";
        public static readonly string CandleKDPack = "CandleKDPack";
        public static readonly string CandleMTMPack = "CandleMTMPack";
        public static readonly string CandlePSYPack = "CandlePSYPack";
        public static readonly string CandleARBRPack = "CandleARBRPack";
        public static readonly string CandleROCPack = "CandleROCPack";
        public static readonly string CandleADTMPack = "CandleADTMPack";
        public static readonly string CandleATRPack = "CandleATRPack";
        public static readonly string CandleB3612Pack = "CandleB3612Pack";
        public static readonly string CandleCRPack = "CandleCRPack";
        public static readonly string CandleDBCDPack = "CandleDBCDPack";
        public static readonly string CandleDDIPack = "CandleDDIPack";
        public static readonly string CandleMIPack = "CandleMIPack";
        public static readonly string CandleMICDPack = "CandleMICDPack";
        public static readonly string CandleQHLSRPack = "CandleQHLSRPack";
        public static readonly string CandleRCPack = "CandleRCPack";
        public static readonly string CandleRCCDPack = "CandleRCCDPack";
        public static readonly string CandleSRDMPack = "CandleSRDMPack";
        public static readonly string CandleZDZBPack = "CandleZDZBPack";

        public static readonly string CandleShortLinePack = "CandleShortLinePack";
        public static readonly string CandleLongLinePack = "CandleLongLinePack";
        public static readonly string CandleTASVolumePack = "CandleTASVolumePack";
        /// <summary>
        /// The value is Chinese text rather than the member name. CandleSARVicePack below holds
        /// "SAR", a different string, so the two keys never match each other.
        /// </summary>
        public static readonly string CandleMainSarPack = "SAR主图";
        /// <summary>
        /// The value is lower case with underscores, unlike the member name.
        /// </summary>
        public static readonly string OffshoreFundsPack = "offshore_funds_pack";
        public static readonly string StrengthPack = "StrengthPack";

        /// <summary>
        /// Obsolete makes each reference compile with a warning, not an error, so code that still
        /// reads this key keeps building.
        /// </summary>
        [System.Obsolete("已废弃，保留着是为了以前版本会默认加入到本地配置中。")]
        public static readonly string CandleCFQSet = "CandleCFQSet"; // 复权指标走特殊配置流程

        public static readonly string CandleFunctionPack = "CandleFunctionPack";  // 指标套公式
        public static readonly string CandleMyLanguagePack = "CandleMyLanguagePack"; // 用户自己的语言下的主附图子图
        public static readonly string CandleMainMyLanguagePack = "CandleMainMyLanguagePack"; // 用户自己的语言下的主图

        // 金字塔使用的
        public static readonly string CandleMASSPack = "CandleMASSPack";
        /// <summary>
        /// These values follow the Candle...Pack pattern of their member names, unlike the group
        /// that starts at CandleDMAPack.
        /// </summary>
        public static readonly string CandleMFIPack = "CandleMFIPack";
        public static readonly string CandlePRICEOSCPack = "CandlePRICEOSCPack";
        public static readonly string CandleSLOWKDPack = "CandleSLOWKDPack";
        public static readonly string CandleSRMIPack = "CandleSRMIPack";
        public static readonly string CandleZLJCPack = "CandleZLJCPack";
        public static readonly string CandleZLMMPack = "CandleZLMMPack";
        public static readonly string CandleADPack = "CandleADPack";
        public static readonly string CandleMVPack = "CandleMVPack";
        public static readonly string CandlePVTPack = "CandlePVTPack";
        public static readonly string CandleVOSCPack = "CandleVOSCPack";
        public static readonly string CandleVROCPack = "CandleVROCPack";
        public static readonly string CandleVRSIPack = "CandleVRSIPack";
        public static readonly string CandleWADPack = "CandleWADPack";
        public static readonly string CandleWVADPack = "CandleWVADPack";
        public static readonly string CandleBBIBOLLPack = "CandleBBIBOLLPack";
        public static readonly string CandleCDPPack = "CandleCDPPack";
        public static readonly string CandleENVPack = "CandleENVPack";
        public static readonly string CandleSPPack = "CandleSPPack";
        public static readonly string CandleHCLPack = "CandleHCLPack";
        public static readonly string CandlePUBUPack = "CandlePUBUPack";
        public static readonly string CandleMIKEPack = "CandleMIKEPack";
        /// <summary>
        /// From here on, the values are short indicator names or Chinese text rather than
        /// Candle...Pack strings. For example, CandleDMAPack is "DMA" and CandleNewDMAPack is a
        /// different string, so a lookup built from a member name finds neither.
        /// </summary>
        public static readonly string CandleDMAPack = "DMA";
        public static readonly string CandleSARVicePack = "SAR";
        public static readonly string CandleRZRQPack = "融资融券";
        public static readonly string CandleBBIVicePack = "BBI";
        public static readonly string CandleDPOPack = "DPO";
        public static readonly string CandleTRIXPack = "TRIX";
        public static readonly string CandleNewDMAPack = "新DMA";

        /// <summary>
        /// 主力净额
        /// </summary>
        public static readonly string CandleZLJEPack = "主力净额";

        /// <summary>
        /// 一目均衡表演示, 仅限开发测试用
        /// </summary>
        public static readonly string CandleYMJHBYSPack = "一目均衡表演示";

        // TickDetailAF
        public static readonly string TickPack = "TickPack";

        /// <summary>
        /// TickAF中的量能面板
        /// </summary>
        public static readonly string TickVolumePack = "TickVolumePack";

        /// <summary>
        /// TickAF中的持仓量面板
        /// </summary>
        public static readonly string TickPositionPack = "TickPositionPack";

        // Keys that callers name: each is its own name, as its siblings'
        // are (051's pack tables and 108's CompareManager use "TradeTrendAndMaPack", "fenshi9zhuan").
        public static readonly string AfterVolumePack = "AfterVolumePack";
        /// <summary>
        /// BbiPack, CandleBbiPack and CandleBBIVicePack hold three different values: "BbiPack",
        /// "CandleBbiPack" and "BBI". Ordinal string comparison is case-sensitive, so none of them
        /// matches another.
        /// </summary>
        public static readonly string BbiPack = "BbiPack";
        public static readonly string BigMoneyPack = "BigMoneyPack";
        public static readonly string BollfsPack = "BollfsPack";
        public static readonly string CandleAuctionDealPack = "CandleAuctionDealPack";
        public static readonly string CandleAuctionYdRatioPack = "CandleAuctionYdRatioPack";
        public static readonly string CandleBollMelviNexPack = "CandleBollMelviNexPack";
        public static readonly string CandleCommodityPack = "CandleCommodityPack";
        public static readonly string CandleMagicWavePack = "CandleMagicWavePack";
        public static readonly string CandleMainCapitalPack = "CandleMainCapitalPack";
        public static readonly string CandleSCQXPack = "CandleSCQXPack";
        public static readonly string ImmediateVolumeRatioPack = "ImmediateVolumeRatioPack";
        public static readonly string SaleStrengthPack = "SaleStrengthPack";
        public static readonly string SuperTradeVolume = "SuperTradeVolume";
        /// <summary>
        /// A string distinct from TrendAndMaPack; the two are not aliases of each other.
        /// </summary>
        public static readonly string TradeTrendAndMaPack = "TradeTrendAndMaPack";
        public static readonly string TradeVolumePack = "TradeVolumePack";
        public static readonly string TrendAiTopBottom = "TrendAiTopBottom";
        public static readonly string TrendBigMoneyPack = "TrendBigMoneyPack";
        public static readonly string TrendDelegatePack = "TrendDelegatePack";
        public static readonly string USABeforeAndAfterTrendPack = "USABeforeAndAfterTrendPack";
        public static readonly string USABeforeAndAfterVolumPack = "USABeforeAndAfterVolumPack";
        public static readonly string VolumeRatioPack = "VolumeRatioPack";
        /// <summary>
        /// A lower-case value with no Pack suffix, so it is a separate key from both
        /// Trend9ZhuanPack and Candle9ZhuanPack.
        /// </summary>
        public static readonly string fenshi9zhuan = "fenshi9zhuan";
    }
}
