namespace Weldalio.Plugins
{
    /// <summary>
    /// The plug-ins that pages lay out by kind: each name is the plug-in's id (its director's PluginID), which the
    /// pages hand to <see cref="PluginHelps.CreateCustomWidget"/> and use as the layout content's id through
    /// ToString(). Only the kinds the pages name; numbered in the order they first name them.
    /// </summary>
    public enum PluginType
    {
        NewBidAskBoardMT = 0,
        TradingHistoryMT = 1,
        KeyStatisticsMT = 2,
        PerformanceTrendMT = 3,
        TradingDetailsMT = 4,
        CapitalFlowMT = 5,
        FinancePageMT = 6,
        LimitupGeneMT = 7,
        WatchAssistMT = 8,
        PopularRankingMT = 9,
        MiniChartGroupMT = 10,
        IntelligentDiagnosisMT = 11,
    }
}
