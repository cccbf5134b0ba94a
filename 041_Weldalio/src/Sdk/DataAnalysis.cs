namespace Weldalio.Sdk
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Attention is 0 and MarginNet is
    /// 37. Adding or reordering a member renumbers every later one.
    /// </summary>
    public enum DataAnalysis
    {

        Attention,
        HistoricalPeak,
        HSGTindex,
        IndexVane,
        Invest,
        MoneyEffectDrawing,
        OffshoreFundsDrawing,
        SSEVolumeTopten,
        Strength,
        JALSAVANHotStock,
        WeightExpression,
        YesterdayBoomStock,
        YesterdayChangeHands,
        YesterdayFundsTopten,
        YesterdayHighAmp,
        YesterdayVolumeTopten,
        LgtCumulative,
        LgtMoney,
        FinancingBalance,
        FinancingNet,
        NewStock,
        SellingShort,
        NorthLgtMoney,
        NorthLgtCumulative,
        FullScreenOffshoreFundsDrawing,
        FullScreenLgtMoneyRatio,
        FullScreenFinancingRatio,
        FullScreenFinancingNet,
        MiniTrend,
        MiniCandle,
        SouthLgtMoney,
        SouthLgtCumulative,
        SouthLgtToday,
        NorthLgtToday,
        CelebrityEarning,
        HSTurnover60,
        FinanceData,
        MarginNet,

        // The dockable (MT) plug-ins' names for the charts above: 089's directors name them, and
        // 108's DataAnalysisFactory makes each chart of its value.
        Balance = FinancingBalance,
        NetMT = FinancingNet,
        MarginMT = MarginNet,
        SellingShortMT = SellingShort,
        LgtMoneyMT = LgtMoney,
        LgtCumulativeMT = LgtCumulative,

        // The Stock Connect page's charts (076 china_hk_connect): each side's inflow and its
        // running total, the southbound and northbound money charts under the page's names.
        RiseInSouthBound = SouthLgtMoney,
        YieldInSouthBound = SouthLgtCumulative,
        RiseInNorthBound = NorthLgtMoney,
        YieldInNorthBound = NorthLgtCumulative,
    }
}
