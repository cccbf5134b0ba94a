/*
 * Lists the plugin package's environments with explicit consecutive values from 0 to 23.
 * Environments uses each member both as the key to the class it creates and as the EnvironmentName
 * text it gives to EnvironmentBase instances.
 */
namespace Weldalio.Plugins
{
    public enum EnvironmentNames
    {
        CommonMTEnvironment = 0,
        DataAnalysisMTEnvironment = 1,
        FinancePageMTEnvironment = 2,
        LimitupGeneMTEnvironment = 3,
        IntelligentDiagnosisMTEnvironment = 4,
        WatchAssistMTEnvironment = 5,
        NewBidAskBoardMTEnvironment = 6,
        NewWatchMTEnvironment = 7,
        TradingHistoryMTEnvironment = 8,
        CapitalFlowMTEnvironment = 9,
        MiniChartGroupMTEnvironment = 10,
        FavoriteBlockMTEnvironment = 11,
        AllASharesMTEnvironment = 12,
        TransactionDetailsMTEnvironment = 13,
        /// <summary>
        /// Unlike the other members, this one maps to WebMTEnvironment rather than to a class with
        /// its own name.
        /// </summary>
        CefWebMTEnvironment = 14,
        FlashNewsMTEnvironment = 15,
        SummaryRankMTEnvironment = 16,
        LimitupIntensityMTEnvironment = 17,
        MarketVolatilityMTEnvironment = 18,
        IndexHeatmapMTEnvironment = 19,
        FinanceNetBuyMTEnvironment = 20,
        IndustryStyleMTEnvironment = 21,
        FinanceNetSellMTEnvironment = 22,
        PerformanceTrendMTEnvironment = 23,
    }
}
