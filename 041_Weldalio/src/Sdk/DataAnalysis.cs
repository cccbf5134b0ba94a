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
        // 108's DataAnalysisFactory: the Stock Connect money today, shown with the northbound chart.
        LgtNetToday,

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

        // 108's DataAnalysisFactory names these charts so: the yesterday funds top ten, the 60-minute
        // turnover, the full-screen offshore funds, and each side's net flow today.
        YesterdayTopten = YesterdayFundsTopten,
        HSTurnover = HSTurnover60,
        FullScreenLgtMoney = FullScreenOffshoreFundsDrawing,
        SouthLgtNetToday = SouthLgtToday,
        NorthNetInflow = NorthLgtToday,
        // 076's Shanghai-Shenzhen turnover widget's pop-up: the turnover chart under its name.
        TopN_Volume = HSTurnover60,
        // 108's header tags' pop-ups: the financing balance and the securities-lending (short) chart of the
        // margin tag, the Stock Connect running total of its tag (as the grid cells' pop-up shows).
        RZYEDataChart = FinancingBalance,
        RQYEDataChart = SellingShort,
        NorthernFundsChart = LgtCumulative,
        // The same pop-ups of 108's new header tags (as the older header's).
        Rongzi = FinancingBalance,
        Rongquan = SellingShort,
        Lgt = LgtCumulative,
        // 108's quotation page's left list rows: their minute and daily mini charts (the mini trend and candle).
        MiniMinute = MiniTrend,
        MiniDaily60 = MiniCandle,
    }
}
