/*
 * Holds five static lists of plugin id strings. Each list groups the plugins for one place in the
 * client, as its summary states. The lists are built once, when the class is first used, and every
 * caller in the process then shares the same instances. No code in this class reads or changes
 * them.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.Plugin
{
    /// <summary>
    /// Every list is a public property with a setter and holds a mutable List&lt;string&gt;. Any
    /// caller can swap in a new list or add and remove ids, and every other reader sees that
    /// change. Nothing here guards against changes from several threads at once. Some ids end in
    /// MTPluginMT rather than MT, so ids must be copied exactly as written.
    /// </summary>
    public static class PluginIdManager
    {

        /// <summary>
        /// 个股报价中使用的插件
        /// </summary>
        public static List<string> GeGuBaoJiaPlugins { get; set; } = new List<string>()
        {
            "NewBidAskBoardMT", "KeyStatisticsMT",
                "TradingHistoryMT", "TradingDetailsMT",
                "WeituoDetailMTPluginMT", "CapitalFlowMT",
                "FinanceNetBuyMT", "BalanceDataAnalysisMT",
                "FinanceNetSellMT", "SellingShortDataAnalysisMT",
                "LgtMoneyDataAnalysisMT", "LgtCumulativeDataAnalysisMT",
                "AuctionDataMTPluginMT"          };

        /// <summary>
        /// 大盘大数据使用插件
        /// </summary>
        public static List<string> MarketIndexDataPlugins { get; set; } = new List<string>()
        {
            "MarketCloudMapMT","MarketVolatilityMT",
                "FlashNewsMT","LimitupIntensityMT",
                "MassiveGainOrLossMT","IndustryStyleMT",
                "StrengthRatingMT","MarketTurnoverMT",
                "TradingStatusMT","IndustryCardMT",
                "HKWoLunMT"
        };

        /// <summary>
        /// 个股信息box中加入的插件
        /// </summary>
        public static List<string> GeGuRentetiaXiBoxPlugins { get; set; } = new List<string>()
        {
         "PerformanceTrendMT","FinancePageMT",
            "ShareHoldInformationMT","StockNoteMT",
            "LimitupGeneMT","MiniChartGroupMT" ,
             "IntelligentDiagnosisMT"
        };


        /// <summary>
        /// 通用工具接口
        /// </summary>
        public static List<string> TongYongGongJuBoxPlugins { get; set; } = new List<string>()
        {
           "FavoriteBlockMT","AllASharesMT",
            "HotBlockMT","SummaryRankMT",
            "PopularRankingMT","WatchAssistMT",
            "BlockIntroductionMT","HkHot24HMT",
            "AuctionMonitorMTPluginMT"
        };

        /// <summary>
        /// 交易工具: the trade plug-ins, as 032's IntradeState lists them
        /// </summary>
        public static List<string> JiaoYiGongJuBoxPlugins { get; set; } = new List<string>()
        {
            "VeldaFenBoardMT", "VeldaFenProfitMT",
            "IntradePositionGridMT", "IntradeFavoriteGridMT",
            "IntradeDealGridMT", "IntradeCanRepealGridMT"
        };

    }
}
