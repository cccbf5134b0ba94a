namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Chooses the component set for a candle chart by market; None is -1, so the rest are numbered
    /// from 0 in declaration order.
    /// </summary>
    public enum CandleComponentTypes
    {
        None = -1,
        SHSZ,
        SHSZL2,
        BeiJing,
        Fund,
        INDEX,
        IndexFutureAndGoldSpot,
        hongkong,
        globalAndFuturesIndex,
        usa,
        Block,
        uk,
        YesterdayUpperBlock,
        Exchange,
        Bonds,
        NewThreeBoard,
        NewQuotationOrMarketDefault,
        REITs,
        Mini,
        MiniWithoutFloat,
        OtcFund,
        MiniWithMenu, //合约K线菜单工具
        SHSZ_B2B,
        Fund_B2B,
        Bonds_B2B,
        HongKong_B2B,
        NewThreeBoard_B2B,
        REITs_B2B,
        /// <summary>
        /// New members belong at the end, because inserting one shifts every later number and
        /// breaks any stored integer values.
        /// </summary>
        SHSZ_B2B_JalbeRio,
        Fund_B2B_JalbeRio,
        Bonds_B2B_JalbeRio,
        HongKong_B2B_JalbeRio,
        NewThreeBoard_B2B_JalbeRio,
        REITs_B2B_JalbeRio,
        SHSZ_B2B_NorreTix,
        Fund_B2B_NorreTix,
        Bonds_B2B_NorreTix,
        HongKong_B2B_NorreTix,
        NewThreeBoard_B2B_NorreTix,
        REITs_B2B_NorreTix,
        MiniCandleWithoutTool,
        MiniCandleWithoutFloatWindow,
        // The candle chart of 002's mini chart group in its candle-in-trend mode.
        Asset,
        // The no-float candle chart of 032's B2B mini chart plug-in view.
        CandleMiniNoFloatB2BPlugin,
    }
}
