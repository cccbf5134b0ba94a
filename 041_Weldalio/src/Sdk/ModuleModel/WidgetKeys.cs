/*
 * Gathers the string keys that name widgets and pages, each a static get-only auto-property whose
 * value is set once when the type is initialised and cannot be reassigned. Callers read them
 * through the type name. Being properties rather than constants, they cannot serve as switch case
 * labels or attribute arguments, so comparisons go through string equality. Most values equal
 * their property's name, but a few do not. Many keys begin, end or contain another key's whole
 * text, so only whole-string, case-sensitive equality keeps them apart.
 */
namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Sealed, and every member is static, so the type serves only as a holder for the key values.
    /// Five properties have values that differ from their names: Dummy, PriceVolumeDistribution,
    /// ShowImporWindows, HkSeats and AchievementExpectedIncreaselPool. For any of them nameof, as
    /// in nameof(WidgetKeys.HkSeats), gives a string that is not the key.
    /// </summary>
    public sealed class WidgetKeys
    {

        /// <summary>
        /// An instance holds no state and exposes no instance members, so the keys are reached
        /// through the type name whether or not one is created.
        /// </summary>
        public WidgetKeys()
        {
        }

        /// <summary>
        /// 占位用
        /// </summary>
        public static string Dummy { get; } = "dummy";

        /// <summary>
        /// NewKeyboardElf 
        /// </summary>
        public static string NewKeyboardElf { get; } = "NewKeyboardElf";

        /// <summary>
        /// 简化行情盘面
        /// </summary>
        public static string SecurityBrief { get; } = "SecurityBrief";

        /// <summary>
        /// 行情列表
        /// </summary>
        public static string SecurityGrid { get; } = "SecurityGrid";

        /// <summary>
        /// 合并的行情列表
        /// </summary>
        public static string WeldalioTableWidget { get; } = "WeldalioTableWidget";

        /// <summary>
        /// 行情快照
        /// </summary>
        public static string SecurityList { get; } = "SecurityList";

        /// <summary>
        /// 通用SoftDataGrid
        /// </summary>
        public static string SoftDataGrid { get; } = "SoftDataGrid";

        /// <summary>
        /// 部件容器
        /// </summary>
        public static string SecurityListContainer { get; } = "SecurityListContainer";

        /// <summary>
        /// 五档盘口
        /// </summary>
        public static string BidAskBoard { get; } = "BidAskBoard";

        /// <summary>
        /// 赚钱效应
        /// </summary>
        public static string MoneyMakingEffect { get; } = "MoneyMakingEffect";

        /// <summary>
        /// 发现
        /// </summary>
        public static string Discovery { get; } = "Discovery";

        /// <summary>
        /// 发现：浏览器
        /// </summary>
        public static string DiscoveryWebBrower { get; } = "DiscoveryWebBrower";//发现内嵌页面

        /// <summary>
        /// BidAskBoard, BidAskRankBoard, BidAskOneBoard, NewBidAskBoard, DiyBidAskBoard and
        /// FuturesBidAskBoard are six different keys, and each contains the text BidAsk, as
        /// FuturesOneBidAsk does too. A Contains("BidAsk") test would accept them all; only
        /// equality picks out one.
        /// </summary>
        public static string BidAskRankBoard { get; } = "BidAskRankBoard";

        //交易服务器在线状态
        public static string SystemStatusBoard { get; } = "SystemStatusBoard";

        /// <summary>
        /// Begins with the whole SecurityBrief value and ends the DiySecurityBriefBoard value. So
        /// StartsWith("SecurityBrief") accepts two keys, and EndsWith("SecurityBriefBoard") accepts
        /// two; equality keeps all three apart.
        /// </summary>
        public static string SecurityBriefBoard { get; } = "SecurityBriefBoard";
        /// <summary>
        /// Spelled Browser, unlike the DiscoveryWebBrower value above, so a text search for either
        /// spelling finds only one of the two keys.
        /// </summary>
        public static string TabbedWebBrowser { get; } = "TabbedWebBrowser";
        /// <summary>
        /// NewTradingHistory and IndexFutrueTradingHistory end with this value, while
        /// FuturesTradeHistory and DiyTradeHistory use Trade instead of Trading; all of these are
        /// separate keys.
        /// </summary>
        public static string TradingHistory { get; } = "TradingHistory";
        /// <summary>
        /// NewTradingDetails ends with this value; the two are separate keys that only equality
        /// tells apart.
        /// </summary>
        public static string TradingDetails { get; } = "TradingDetails";
        /// <summary>
        /// Begins with the whole BigTradeAnlysis value further down, so
        /// StartsWith("BigTradeAnlysis") accepts both keys. The Anlysis spelling, shared with
        /// AllMarketTradeAnlysis and MiniMarketTradeAnlysis, is part of each value, so a key
        /// written with Analysis equals none of them.
        /// </summary>
        public static string BigTradeAnlysis3 { get; } = "BigTradeAnlysis3";
        /// <summary>
        /// MiniMarketTradeAnlysis further down differs from this key only in its first word.
        /// </summary>
        public static string AllMarketTradeAnlysis { get; } = "AllMarketTradeAnlysis";
        /// <summary>
        /// The Futrue spelling is part of the value, so IndexFutureTradingHistory would not equal
        /// it; this key also ends with the TradingHistory value.
        /// </summary>
        public static string IndexFutrueTradingHistory { get; } = "IndexFutrueTradingHistory";

        /// <summary>
        /// 资讯盒
        /// </summary>
        public static string NewsBox { get; } = "NewsBox";

        /// <summary>
        /// 新版行情头
        /// </summary>
        public static string NewSecurityHeader { get; } = "NewSecurityHeader";

        /// <summary>
        /// 弹幕
        /// </summary>
        public static string Danmaku { get; } = "Danmaku";

        /// <summary>
        /// 股价量能分布
        /// </summary>
        public static string PriceVolumeDistribution { get; } = "price_volume_distribution";

        /// <summary>
        /// 大笔成交
        /// </summary>
        public static string BigTradeHistory { get; } = "BigTradeHistory";

        /// <summary>
        /// 当日市场异动(大笔成交预警)
        /// </summary>
        public static string BigTradeWarining { get; } = "BigTradeWarining";

        /// <summary>
        /// 大笔成交-单个股票
        /// </summary>
        public static string SingleBigTradeHistory { get; } = "SingleBigTradeHistory";

        /// <summary>
        /// 大额买单
        /// </summary>
        public static string Level2BigTradeHistory { get; } = "Level2BigTradeHistory";

        /// <summary>
        /// Spelled Analysis, like RealtimeAnalysis and DataAnalysis and unlike the Anlysis keys, so
        /// a search on one spelling never finds both groups.
        /// </summary>
        public static string TapeAnalysis { get; } = "TapeAnalysis";

        /// <summary>
        /// 函数搜索
        /// </summary>
        public static string FunctionSearch { get; } = "FunctionSearch";

        /// <summary>
        /// The Rank key further down ends this value and also appears inside BidAskRankBoard and
        /// OptionRankSecurityGrid, so a Contains("Rank") test accepts several keys.
        /// </summary>
        public static string SummaryRank { get; } = "SummaryRank";

        public static string StickyNotes { get; } = "StickyNotes";
        public static string OverIndicator { get; } = "OverIndicator";

        /// <summary>
        /// WatchTools and WatchAssist begin with this value, and NewWatchWidget,
        /// AutoImportWatchList and DiySecurityGridWatchList contain it, so only equality tells
        /// Watch apart from them.
        /// </summary>
        public static string Watch { get; } = "Watch";

        /// <summary>
        /// 实时盯盘
        /// </summary>
        public static string RealtimeAnalysis { get; } = "RealtimeAnalysis";

        /// <summary>
        /// iwencai公式选股结果
        /// </summary>
        public static string IwencaiSelectedSecurities { get; } = "IwencaiSelectedSecurities";

        /// <summary>
        /// 局部股价
        /// </summary>
        public static string PartPrice { get; } = "PartPrice";

        /// <summary>
        /// 批量添加自选
        /// </summary>
        public static string BlockStockAddSecurities { get; } = "BlockStockAddSecurities";

        /// <summary>
        /// 板块管理
        /// </summary>
        public static string BlockStockManager { get; } = "BlockStockManager";

        /// <summary>
        /// 板块条
        /// </summary>
        public static string BlockStockBar { get; } = "BlockStockBar";

        /// <summary>
        /// 导入模块
        /// </summary>
        public static string ShowImporWindows { get; } = "ShowImportWindows";

        /// <summary>
        /// 自动导入自选股
        /// </summary>
        public static string AutoImportWatchList { get; } = "AutoImportWatchList";

        /// <summary>
        /// 研报列表
        /// </summary>
        public static string ResearchReport { get; } = "ResearchReport";

        public static string FiveHundredPrice { get; } = "FiveHundredPrice";

        /// <summary>
        /// 涨停梯度
        /// </summary>
        public static string LimitUpperGrid { get; } = "LimitUpperGrid";

        public static string ForwardLooking { get; } = "ForwardLooking";

        /// <summary>
        /// 选股服务中心
        /// </summary>
        public static string SelfStockRecommend { get; } = "SelfStockRecommend";

        public static string SecurityBelongs { get; } = "SecurityBelongs";

        public static string StarsSkyPicture { get; } = "StarsSkyPicture";

        /// <summary>
        /// 通知
        /// </summary>
        public static string NotificationCenter { get; } = "NotificationCenter";

        /// <summary>
        /// The value starts with HK in capitals, while HkExtra, HkWidthHs and HkNewSharePage use
        /// Hk. So a case-sensitive comparison with "HkSeats", or StartsWith("Hk"), does not match
        /// this key.
        /// </summary>
        public static string HkSeats { get; } = "HKSeats";

        /// <summary>
        /// Uses the Hk casing in its value, unlike HkSeats just above.
        /// </summary>
        public static string HkExtra { get; } = "HkExtra";

        /// <summary>
        /// H股涉A信息
        /// </summary>
        public static string HkWidthHs { get; } = "HkWidthHs";

        public static string SomeInfos { get; } = "SomeInfos";

        /// <summary>
        ///  港股IPO新股分页面
        /// </summary>
        public static string HkNewSharePage { get; } = "HkNewSharePage";

        /// <summary>
        /// 二级委买委卖
        /// </summary>
        public static string Level2Bidding { get; } = "Level2Bidding";

        /// <summary>
        /// 订单
        /// </summary>
        public static string WeiTuoDetail { get; } = "WeiTuoDetail";

        /// <summary>
        /// CDRWidthHs, GDRWidthHs and HkWidthHs share the WidthHs ending, and BondLinkHs also ends
        /// in Hs; each is a separate key.
        /// </summary>
        public static string CDRWidthHs { get; } = "CDRWidthHs";

        /// <summary>
        /// 期指持仓
        /// </summary>
        public static string FuturePosition { get; } = "FuturePosition";

        public static string BondLinkHs { get; } = "BondLinkHs";

        /// <summary>
        /// NewHeaderTag on the next line but one ends with this value; the two are distinct keys.
        /// </summary>
        public static string HeaderTag { get; } = "HeaderTag";

        public static string NewHeaderTag { get; } = "NewHeaderTag";

        /// <summary>
        /// 网络设置
        /// </summary>
        public static string NetworkSettings { get; } = "NetworkSettings";

        /// <summary>
        /// 外部行情域名配置
        /// </summary>
        public static string B2BNetworkSettings { get; } = "B2BNetworkSettings";

        /// <summary>
        /// KycChoose
        /// </summary>
        public static string KycChoose { get; } = "KycChoose";

        public static string DataAnalysis { get; } = "DataAnalysis";

        /// <summary>
        /// GDR
        /// </summary>
        public static string GDRWidthHs { get; } = "GDRWidthHs";

        /// <summary>
        /// OTC基金信息
        /// </summary>
        public static string OtcFundInfos { get; } = "OtcFundInfos";
        
        /// <summary>
        /// 美股板块
        /// </summary>
        public static string UsaBoard { get; } = "UsaBoard";

        /// <summary>
        /// 列表左侧
        /// </summary>
        public static string QuotationPageLeftItem { get; } = "QuotationPageLeftItem";

        /// <summary>
        /// 沪深京界面（兼容一些组件）
        /// </summary>
        public static string HSQJPage { get; } = "HSQJPage";

        /// <summary>
        /// 新闻列表
        /// </summary>
        public static string FlashNews { get; } = "FlashNews";

        /// <summary>
        /// 实时简报
        /// </summary>
        public static string WatchTools { get; } = "WatchTools";

        /// <summary>
        /// 词云图
        /// </summary>
        public static string NewWordCloudImageWidget { get; } = "NewWordCloudImageWidget";

        /// <summary>
        /// 大小盘成交统计
        /// </summary>
        public static string TurnoverStatistic { get; } = "TurnoverStatistic";

        /// <summary>
        /// 新版环球市场
        /// </summary>
        public static string LinkGlobal { get; } = "LinkGlobal";

        /// <summary>
        /// 状态栏
        /// </summary>
        public static string StatusBar { get; } = "StatusBar";

        /// <summary>
        /// 二级1X10盘口数据
        /// </summary>
        public static string Level2OneByTen { get; } = "Level2OneByTen";

        /// <summary>
        /// 龙虎榜
        /// </summary>
        public static string Rank { get; } = "Rank";

        /// <summary>
        /// 成交突显
        /// </summary>
        public static string Highlight { get; } = "Highlight";

        /// <summary>
        /// 标的比较
        /// </summary>
        public static string StockCompareKey { get; } = "StockCompareKey";

        /// <summary>
        /// 重构K线GroupKey
        /// </summary>
        public static string RefactoryChartGroup { get; } = "RefactoryChartGroup";

        /// <summary>
        /// MainChartGroup, ChartGroup, LightChartGroup, RefactoryChartGroup and
        /// USABeforeAndAfterChartGroup all end with ChartGroup, and MiniChartGroupWidget contains
        /// it. So EndsWith("ChartGroup") accepts five of these six keys.
        /// </summary>
        public static string MainChartGroup { get; } = "MainChartGroup";

        /// <summary>
        /// 历史大户成交
        /// </summary>
        public static string HistorySuperTrader { get; } = "HistorySuperTrader";

        /// <summary>
        /// 专业版分时
        /// </summary>
        public static string SuperTraderChart { get; } = "SuperTraderChart";

        /// <summary>
        /// 三级行业控件
        /// </summary>
        public static string ThirdIndustryControl { get; } = "ThirdIndustryControl";

        /// <summary>
        /// K线图--历史数据
        /// </summary>
        public static string CandleReport { get; } = "CandleReport";

        /// <summary>
        /// 日K-盘面的指标数据导出部件
        /// </summary>
        public static string DataExport { get; } = "DataExport";

        public static string AfterTradingWidget { get; } = "AfterTradingWidget";

        /// <summary>
        /// 美股个股的盘前盘后Gourp
        /// </summary>
        public static string USABeforeAndAfterChartGroup { get; } = "USABeforeAndAfterChartGroup";

        /// <summary>
        /// 自选股
        /// </summary>
        public static string FavoriteStockWidget { get; } = "FavoriteStockWidget";

        /// <summary>
        /// 分时回放
        /// </summary>
        public static string TrendPlayback { get; } = "TrendPlayback";

        /// <summary>
        /// 最近浏览
        /// </summary>
        public static string RecentStockWidget { get; } = "RecentStockWidget";

        public static string NewHistoryTrend { get; } = "NewHistoryTrend";

        /// <summary>
        /// 个股分析
        /// </summary>
        public static string SingleStockAnalysis { get; } = "SingleStockAnalysis";

        public static string LimitUpStrength { get; } = "LimitUpStrength";

        public static string ChangeList { get; } = "ChangeList";

        public static string EvenPlateLadder { get; } = "EvenPlateLadder";

        /// <summary>
        /// 悬浮股价
        /// </summary>
        public static string SmallWidget { get; } = "SmallWidget";

        public static string TradeDateWidget { get; } = "TradeDateWidget";

        /// <summary>
        /// 北交所等待新版本发布的盘面提示
        /// </summary>
        public static string BeiJingToggleTips { get; } = "BeiJingToggleTips";

        /// <summary>
        /// 程序化策略
        /// </summary>
        public static string LocalStrategyHelperBar { get; } = "LocalStrategyHelperBar";

        /// <summary>
        /// LocalStrategyHelperBar, LocalStrategySave and LocalStrategyGrid share the LocalStrategy
        /// prefix. BlockStrategyHelperBar further down shares the StrategyHelperBar ending with the
        /// first of them; each is its own key.
        /// </summary>
        public static string LocalStrategySave { get; } = "LocalStrategySave";

        /// <summary>
        /// 交易表
        /// </summary>
        public static string LocalStrategyGrid { get; } = "LocalStrategyGrid";

        /// <summary>
        /// 板块行情
        /// </summary>
        public static string IntradeGrid { get; } = "IntradeGrid";

        /// <summary>
        /// 持仓
        /// </summary>
        public static string HoldStock { get; } = "HoldStock";

        /// <summary>
        /// FuturesOneBidAsk further down holds the same words in another order; the values differ,
        /// so neither equals the other.
        /// </summary>
        public static string BidAskOneBoard { get; } = "BidAskOneBoard";

        /// <summary>
        /// 沪深港通
        /// </summary>
        public static string HsgtBriefBoard { get; } = "HsgtBriefBoard";
        
        /// <summary>
        /// 公告列表
        /// </summary>
        public static string AnnouncementHistory { get; } = "AnnouncementHistory";

        /// <summary>
        /// 公告内容
        /// </summary>
        public static string AnnouncementContent { get; } = "AnnouncementContent";

        // The keys below name modules that register under these keys (most of them the string
        // value of the module's InternalKeys entry, which is the widget key a module reports by
        // default).
        public static string AchievementExpectedIncreaselPool { get; } = "AchievementExpectedIncreasel";
        /// <summary>
        /// StartsWith on this value also accepts BigTradeAnlysis3. The key just before this one,
        /// AchievementExpectedIncreaselPool, holds a value without the Pool that its name ends in.
        /// </summary>
        public static string BigTradeAnlysis { get; } = "BigTradeAnlysis";
        public static string BlockStrategyFilterBorad { get; } = "BlockStrategyFilterBorad";
        public static string BlockStrategyHelperBar { get; } = "BlockStrategyHelperBar";
        public static string CapitalFlow { get; } = "CapitalFlow";
        public static string ChartGrid { get; } = "ChartGrid";
        /// <summary>
        /// Only a plain equality test picks this key alone; an EndsWith test on it would also
        /// accept four longer chart-group keys.
        /// </summary>
        public static string ChartGroup { get; } = "ChartGroup";
        /// <summary>
        /// ChartingHeader on the next line begins with this value, so a prefix test on Charting
        /// accepts both.
        /// </summary>
        public static string Charting { get; } = "Charting";
        public static string ChartingHeader { get; } = "ChartingHeader";
        public static string CheckVersion { get; } = "CheckVersion";
        public static string ChipsDistribution { get; } = "ChipsDistribution";
        public static string DiyBidAskBoard { get; } = "DiyBidAskBoard";
        public static string DiyFuturesNews { get; } = "DiyFuturesNews";
        public static string DiyPositionAnalysis { get; } = "DiyPositionAnalysis";
        public static string DiySecurityBriefBoard { get; } = "DiySecurityBriefBoard";
        /// <summary>
        /// DiySecurityGridBlock, DiySecurityGridList and DiySecurityGridWatchList share the
        /// DiySecurityGrid prefix and contain the SecurityGrid value, though none of them equals
        /// it.
        /// </summary>
        public static string DiySecurityGridBlock { get; } = "DiySecurityGridBlock";
        public static string DiySecurityGridList { get; } = "DiySecurityGridList";
        public static string DiySecurityGridWatchList { get; } = "DiySecurityGridWatchList";
        public static string DiySecurityHeader { get; } = "DiySecurityHeader";
        public static string DiyTradeHistory { get; } = "DiyTradeHistory";
        public static string DrawLineTools { get; } = "DrawLineTools";
        public static string DrawlineControl { get; } = "DrawlineControl";
        public static string ExpressNews { get; } = "ExpressNews";
        public static string FinancePage { get; } = "FinancePage";
        /// <summary>
        /// FutureKeyboardElf, FutureQuotationPageLeftItem and FutureSecurityList begin with Future,
        /// while the keys from FuturesBidAskBoard on begin with Futures. StartsWith("Futures")
        /// skips these three, and StartsWith("Future") accepts both groups.
        /// </summary>
        public static string FutureKeyboardElf { get; } = "FutureKeyboardElf";
        public static string FutureQuotationPageLeftItem { get; } = "FutureQuotationPageLeftItem";
        public static string FutureSecurityList { get; } = "FutureSecurityList";
        public static string FuturesBidAskBoard { get; } = "FuturesBidAskBoard";
        /// <summary>
        /// FuturesFilterWindow on the next line begins with this value.
        /// </summary>
        public static string FuturesFilter { get; } = "FuturesFilter";
        public static string FuturesFilterWindow { get; } = "FuturesFilterWindow";
        public static string FuturesMainInvest { get; } = "FuturesMainInvest";
        /// <summary>
        /// FuturesMiniTrendNew on the next line begins with this value; the two are separate keys.
        /// </summary>
        public static string FuturesMiniTrend { get; } = "FuturesMiniTrend";
        public static string FuturesMiniTrendNew { get; } = "FuturesMiniTrendNew";
        public static string FuturesNews { get; } = "FuturesNews";
        public static string FuturesOneBidAsk { get; } = "FuturesOneBidAsk";
        public static string FuturesProductChains { get; } = "FuturesProductChains";
        public static string FuturesSecurityGrid { get; } = "FuturesSecurityGrid";
        /// <summary>
        /// FuturesTradeHistoryPie on the next line begins with this value.
        /// </summary>
        public static string FuturesTradeHistory { get; } = "FuturesTradeHistory";
        public static string FuturesTradeHistoryPie { get; } = "FuturesTradeHistoryPie";
        public static string Gulingtong { get; } = "Gulingtong";
        public static string HeatRectangleMap { get; } = "HeatRectangleMap";
        public static string ImpliedVolatilityChart { get; } = "ImpliedVolatilityChart";
        /// <summary>
        /// NewKeyboardElf and FutureKeyboardElf end with this value, so EndsWith("KeyboardElf")
        /// accepts all three.
        /// </summary>
        public static string KeyboardElf { get; } = "KeyboardElf";
        public static string LightChartGroup { get; } = "LightChartGroup";
        public static string LimitupGene { get; } = "LimitupGene";
        public static string LiveShow { get; } = "LiveShow";
        public static string LiveView { get; } = "LiveView";
        public static string MarketVolatilityMT { get; } = "MarketVolatilityMT";
        public static string MiniChartGroupWidget { get; } = "MiniChartGroupWidget";
        public static string MiniMarketTradeAnlysis { get; } = "MiniMarketTradeAnlysis";
        public static string MultitrayStockPool { get; } = "MultitrayStockPool";
        public static string NegativeStockPool { get; } = "NegativeStockPool";
        public static string NewBidAskBoard { get; } = "NewBidAskBoard";
        public static string NewTradingDetails { get; } = "NewTradingDetails";
        public static string NewTradingHistory { get; } = "NewTradingHistory";
        public static string NewWatchWidget { get; } = "NewWatchWidget";
        public static string OperationActivity { get; } = "OperationActivity";
        /// <summary>
        /// The keys from OptionAnalysis through OptionWatchSecurityGrid all begin with Option, so
        /// StartsWith("Option") accepts each of them.
        /// </summary>
        public static string OptionAnalysis { get; } = "OptionAnalysis";
        public static string OptionCalculate { get; } = "OptionCalculate";
        public static string OptionExpectProfit { get; } = "OptionExpectProfit";
        public static string OptionPageSecurityGrid { get; } = "OptionPageSecurityGrid";
        public static string OptionRankSecurityGrid { get; } = "OptionRankSecurityGrid";
        /// <summary>
        /// The Senstive spelling is part of the value, so a key written with Sensitive does not
        /// equal it.
        /// </summary>
        public static string OptionSenstiveChart { get; } = "OptionSenstiveChart";
        public static string OptionStrategyTrend { get; } = "OptionStrategyTrend";
        public static string OptionTargetSecurity { get; } = "OptionTargetSecurity";
        public static string OptionWatchBoard { get; } = "OptionWatchBoard";
        public static string OptionWatchSecurityGrid { get; } = "OptionWatchSecurityGrid";
        public static string PaintGridComponent { get; } = "PaintGridComponent";
        public static string PositionProfit { get; } = "PositionProfit";
        public static string RefactoryComponent { get; } = "RefactoryComponent";
        /// <summary>
        /// Begins with the SecurityGrid value, so StartsWith("SecurityGrid") accepts both keys.
        /// </summary>
        public static string SecurityGridManager { get; } = "SecurityGridManager";
        /// <summary>
        /// NewSecurityHeader and DiySecurityHeader end with this value; all three are separate
        /// keys.
        /// </summary>
        public static string SecurityHeader { get; } = "SecurityHeader";
        /// <summary>
        /// PaintGridComponent, SecurityPaintBaseGrid and SecurityPaintGridAgent all contain Paint
        /// and Grid in different arrangements; each is compared as a whole string.
        /// </summary>
        public static string SecurityPaintBaseGrid { get; } = "SecurityPaintBaseGrid";
        public static string SecurityPaintGridAgent { get; } = "SecurityPaintGridAgent";
        /// <summary>
        /// The Stategy spelling is part of the value, so a key written with Strategy does not equal
        /// it.
        /// </summary>
        public static string StategyBlockSelectedSecurities { get; } = "StategyBlockSelectedSecurities";
        public static string VolumStatistic { get; } = "VolumStatistic";
        /// <summary>
        /// Begins with the Watch value, as WatchTools does.
        /// </summary>
        public static string WatchAssist { get; } = "WatchAssist";
        /// <summary>
        /// Begins with the WeiTuoDetail value; only equality separates the two keys.
        /// </summary>
        public static string WeiTuoDetailBottom { get; } = "WeiTuoDetailBottom";
        /// <summary>
        /// WeldalioTableWidget holds the same words without Old, and neither value is a prefix of
        /// the other.
        /// </summary>
        public static string WeldalioTableOldWidget { get; } = "WeldalioTableOldWidget";
    }
}
