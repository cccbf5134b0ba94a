namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Page names used as lookup keys; the values, not the member names, are what is matched.
    /// </summary>
    public static class PageNames 
    {
        /// <summary>
        /// 自选股
        /// </summary>
        public static readonly string FavouritesPage = "FavouritesPage";

        /// <summary>
        /// 沪深市场
        /// </summary>
        public static readonly string ChineseMarketPage = "ChineseMarketPage";

        /// <summary>
        /// 沪深市场(期权)
        /// </summary>
        public static readonly string QuotationPage = "QuotationPage";

        /// <summary>
        /// 问财
        /// </summary>
        public static readonly string IwencaiPage = "Iwencai_page";

        /// <summary>
        /// 环球市场
        /// </summary>
        public static readonly string GlobalMarketPage = "GlobalMarketPage";

        /// <summary>
        /// 资讯
        /// </summary>
        public static readonly string InfoPage = "InfoPage";

        /// <summary>
        /// 选股
        /// </summary>
        public static readonly string DiscoveryPage = "DiscoveryPage";

        /// <summary>
        /// 分笔详情
        /// </summary>
        public static readonly string TradeDetailPage = "TradeDetailPage";
        /// <summary>
        /// 价量分布
        /// </summary>
        public static readonly string PriceVolumeDistribution = "PriceVolumeDistribution";

        /// <summary>
        /// 多股行情
        /// </summary>
        public static readonly string MultiStockPage = "MultiStockPage";

        /// <summary>
        /// 期货
        /// </summary>
        public static readonly string FuturesPage = "FuturesPage";

        /// <summary>
        /// 期权
        /// </summary>
        public static readonly string OptionPage = "OptionPage";

        /// <summary>
        /// 期货自定义
        /// </summary>
        public static readonly string FuturesDiyPage = "FuturesDiyPage";

        /// <summary>
        /// 债券
        /// </summary>
        public static readonly string BondsPage = "BondsPage";

        /// <summary>
        /// 超短交易
        /// </summary>
        public static readonly string SuperTradePage = "SuperTradePage";

        public static readonly string test_page = "Test";

        /// <summary>
        /// 港股市场
        /// </summary>
        public static readonly string HkPage = "HkPage";

        /// <summary>
        /// 美股市场
        /// </summary>
        public static readonly string UsaPage = "UsaPage";
        /// <summary>
        /// 设置展开界面
        /// </summary>
        public static readonly string ExpandPage = "ExpandPage";
        /// <summary>
        /// 新三板
        /// </summary>
        public static readonly string NewThreeBoardPage = "NewThreeBoardPage";

        /// <summary>
        /// 上金所
        /// </summary>
        public static readonly string ShangHaiGoldPage = "ShangHaiGoldPage";

        /// <summary>
        /// 外汇
        /// </summary>
        public static readonly string ForeignExchangePage = "ForeignExchangePage";

        /// <summary>
        /// 创新平台
        /// </summary>
        public static readonly string CreationPlatformPage = "CreationPlatformPage";

        /// <summary>
        /// 英股市场
        /// </summary>
        public static readonly string UkPage = "UkPage";

        /// <summary>
        /// 境外市场
        /// </summary>
        public static readonly string OuterDisePage = "OuterDisePage";

        /// <summary>
        /// 融资融券
        /// </summary>
        public static readonly string FinancingPage = "FinancingPage";

        /// <summary>
        /// 网厅
        /// </summary>
        public static readonly string NetHallPage = "NetHallPage";

        /// <summary>
        /// 客服
        /// </summary>
        public static readonly string CustomerServicePage = "CustomerServicePage";

        /// <summary>
        /// 交易界面
        /// </summary>
        public static readonly string TradePage = "TransactionPage";

        public static readonly string CandleReportPage = "CandleReportPage";

        public static readonly string NanoApp = "NanoApp";

        public static readonly string ExpandTradePage = "TransactionExPage";

        // The ETF-zone and business web pages the B2B editions show (the pages' own names).
        public static readonly string EtfZonePage = "EtfZonePage";

        public static readonly string BusinessPage = "BusinessPage";

        public static readonly string SmartTradePage = "SmartTransactionPage";

        public static readonly string FundPage = "FundPage";

        public static readonly string GlobalPage = "GlobalPage";

        /// <summary>
        /// 多期货同列
        /// </summary>
        public static readonly string MultiFuturePage = "MultiFuturePage";

        /// <summary>
        /// 新闻
        /// </summary>
        public static readonly string NewsPage = "NewsPage";

        public static readonly string SubscribeLevel2 = "SubscribeLevel2";

        public static readonly string AIMEPage = "AIMEPage";
    }
}
