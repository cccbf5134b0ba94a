/*
 * Holds the fixed set of module keys the module model uses, each a static read-only property built
 * once at type initialization through ModuleKey's explicit conversion from a string. Every read of
 * a property returns that same instance, so keys can be stored and shared freely. The key text is
 * the string literal, not the property name. Several literals differ from their names in spelling,
 * case, suffix or a leading space, so code that spells a key as text must copy the literal
 * exactly.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk.ModuleModel
{
    public sealed class InternalKeys
    {
        /// <summary>
        /// Here, as in most entries below, the key text matches the property name; the entries
        /// where it differs are marked.
        /// </summary>
        public static ModuleKey dummy { get; } = (ModuleKey)("dummy");
        public static ModuleKey KeyboardElf { get; } = (ModuleKey)("KeyboardElf");
        public static ModuleKey FutureKeyboardElf { get; } = (ModuleKey)("FutureKeyboardElf");
        public static ModuleKey SecurityBrief { get; } = (ModuleKey)("SecurityBrief");
        public static ModuleKey SecurityGrid { get; } = (ModuleKey)("SecurityGrid");
        public static ModuleKey SecurityList { get; } = (ModuleKey)("SecurityList");
        public static ModuleKey Charting { get; } = (ModuleKey)("Charting");
        public static ModuleKey ChartGrid { get; } = (ModuleKey)("ChartGrid");
        public static ModuleKey BidAskBoard { get; } = (ModuleKey)("BidAskBoard");
        public static ModuleKey MoneyMakingEffect { get; } = (ModuleKey)("MoneyMakingEffect");
        public static ModuleKey Discovery { get; } = (ModuleKey)("Discovery");
        public static ModuleKey DiscoveryWebBrower { get; } = (ModuleKey)("DiscoveryWebBrower");
        public static ModuleKey BidAskRankBoard { get; } = (ModuleKey)("BidAskRankBoard");
        public static ModuleKey SystemStatusBoard { get; } = (ModuleKey)("SystemStatusBoard");
        public static ModuleKey SecurityBriefBoard { get; } = (ModuleKey)("SecurityBriefBoard");
        public static ModuleKey TabbedWebBrowser { get; } = (ModuleKey)("TabbedWebBrowser");
        public static ModuleKey TradingHistory { get; } = (ModuleKey)("TradingHistory");
        public static ModuleKey TradingDetails { get; } = (ModuleKey)("TradingDetails");
        public static ModuleKey BigTradeAnlysis { get; } = (ModuleKey)("BigTradeAnlysis");
        public static ModuleKey BigTradeAnlysis3 { get; } = (ModuleKey)("BigTradeAnlysis3");
        public static ModuleKey MarketTradeAnlysis { get; } = (ModuleKey)("MarketTradeAnlysis");
        public static ModuleKey IndexFutrueTradingHistory { get; } = (ModuleKey)("IndexFutrueTradingHistory");
        public static ModuleKey NewsBox { get; } = (ModuleKey)("NewsBox");
        public static ModuleKey SecurityHeader { get; } = (ModuleKey)("SecurityHeader");
        public static ModuleKey CapitalFlow { get; } = (ModuleKey)("CapitalFlow");
        public static ModuleKey ChartGroup { get; } = (ModuleKey)("ChartGroup");
        public static ModuleKey Gulingtong { get; } = (ModuleKey)("Gulingtong");
        public static ModuleKey Danmaku { get; } = (ModuleKey)("Danmaku");
        /// <summary>
        /// The key text is the snake_case literal price_volume_distribution, not the property name.
        /// </summary>
        public static ModuleKey PriceVolumeDistribution { get; } = (ModuleKey)("price_volume_distribution");
        public static ModuleKey BigTradeHistory { get; } = (ModuleKey)("BigTradeHistory");
        public static ModuleKey SingleBigTradeHistory { get; } = (ModuleKey)("SingleBigTradeHistory");
        public static ModuleKey Level2BigTradeHistory { get; } = (ModuleKey)("Level2BigTradeHistory");
        public static ModuleKey TapeAnalysis { get; } = (ModuleKey)("TapeAnalysis");
        public static ModuleKey FunctionSearch { get; } = (ModuleKey)("FunctionSearch");
        public static ModuleKey SummaryRank { get; } = (ModuleKey)("SummaryRank");
        public static ModuleKey StickyNotes { get; } = (ModuleKey)("StickyNotes");
        public static ModuleKey WatchAssist { get; } = (ModuleKey)("WatchAssist");
        public static ModuleKey RealtimeAnalysis { get; } = (ModuleKey)("RealtimeAnalysis");
        public static ModuleKey DrawLineTools { get; } = (ModuleKey)("DrawLineTools");
        //必须是选股王welcome选股结果输出tab显示的板块名称，否则不显示
        public static ModuleKey IwencaiSelectedSecurities { get; } = (ModuleKey)("IwencaiSelectedSecurities");
        public static ModuleKey LiveShow { get; } = (ModuleKey)("LiveShow");
        public static ModuleKey ChipsDistribution { get; } = (ModuleKey)("ChipsDistribution");
        public static ModuleKey PartPrice { get; } = (ModuleKey)("PartPrice");
        public static ModuleKey SHGoldNewsBox { get; } = (ModuleKey)("SHGoldNewsBox");
        public static ModuleKey BlockStockAddSecurities { get; } = (ModuleKey)("BlockStockAddSecurities");
        public static ModuleKey BlockStockManager { get; } = (ModuleKey)("BlockStockManager");
        /// <summary>
        /// The property is ShowImporWindows, but its key text is ShowImportWindows.
        /// </summary>
        public static ModuleKey ShowImporWindows { get; } = (ModuleKey)("ShowImportWindows");
        public static ModuleKey BlockStrategyHelperBar { get; } = (ModuleKey)("BlockStrategyHelperBar");
        public static ModuleKey BlockStrategyFilterBorad { get; } = (ModuleKey)("BlockStrategyFilterBorad");
        public static ModuleKey NegativeStockPool { get; } = (ModuleKey)("NegativeStockPool");
        public static ModuleKey MultitrayStockPool { get; } = (ModuleKey)("MultitrayStockPool");
        /// <summary>
        /// The key text has no Pool suffix: it is AchievementExpectedIncreasel.
        /// </summary>
        public static ModuleKey AchievementExpectedIncreaselPool { get; } = (ModuleKey)("AchievementExpectedIncreasel");
        public static ModuleKey ResearchReport { get; } = (ModuleKey)("ResearchReport");
        public static ModuleKey FiveHundredPrice { get; } = (ModuleKey)("FiveHundredPrice");
        public static ModuleKey LimitupGene { get; } = (ModuleKey)("LimitupGene");
        public static ModuleKey LimitUpperGrid { get; } = (ModuleKey)("LimitUpperGrid");
        public static ModuleKey ForwardLooking { get; } = (ModuleKey)("ForwardLooking");
        public static ModuleKey SecurityBelongs { get; } = (ModuleKey)("SecurityBelongs");
        public static ModuleKey StarsSkyPicture { get; } = (ModuleKey)("StarsSkyPicture");
        public static ModuleKey NotificationCenter { get; } = (ModuleKey)("NotificationCenter");
        public static ModuleKey CheckVersion { get; } = (ModuleKey)("CheckVersion");
        /// <summary>
        /// The key text is HKSeats with an upper-case K, while the property is HkSeats.
        /// </summary>
        public static ModuleKey HkSeats { get; } = (ModuleKey)("HKSeats");
        public static ModuleKey HkExtra { get; } = (ModuleKey)("HkExtra");
        public static ModuleKey HkWidthHs { get; } = (ModuleKey)("HkWidthHs");
        public static ModuleKey SomeInfos { get; } = (ModuleKey)("SomeInfos");
        /// <summary>
        /// The literal begins with a space, and that space is part of the key text, so the plain
        /// string HkNewSharePage is a different text.
        /// </summary>
        public static ModuleKey HkNewSharePage { get; } = (ModuleKey)(" HkNewSharePage");
        /// <summary>
        /// As with HkNewSharePage, the key text starts with a space before Level2Bidding.
        /// </summary>
        public static ModuleKey Level2Bidding { get; } = (ModuleKey)(" Level2Bidding");
        public static ModuleKey WeiTuoDetail { get; } = (ModuleKey)("WeiTuoDetail");
        public static ModuleKey CDRWidthHs { get; } = (ModuleKey)("CDRWidthHs");
        /// <summary>
        /// The public constructor allows instances, but every key is static, so an instance holds
        /// nothing and keys are read through the type.
        /// </summary>
        public InternalKeys()
        {
        }

        /// <summary>
        /// These keys follow the constructor but are static like the rest and are initialized along
        /// with them.
        /// </summary>
        public static ModuleKey SelectStockFunction { get; } = (ModuleKey)("SelectStockFunction");
        public static ModuleKey ShanghaiHongkongTitle { get; } = (ModuleKey)("ShanghaiHongkongTitle");
        public static ModuleKey TradePanel { get; } = (ModuleKey)("TradePanel");
        public static ModuleKey UserPositions { get; } = (ModuleKey)("UserPositions");
    }
}
