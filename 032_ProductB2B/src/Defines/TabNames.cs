/*
 * Groups the string identifiers of the application's tabs by page, with each nested class holding
 * one page's names. The identifiers are plain strings compared by value, so a caller must use the
 * exact text. The member name does not always match its text, as with SelfStock returning
 * "Product.Favorite" or MarketBlock returning "Product.HotBlock".
 */
namespace Product.B2B.Defines
{
    public static class TabNames
    {
        /// <summary>
        /// Values here are get-only properties, so they cannot be reassigned, but unlike const they
        /// cannot appear in switch case labels or attribute arguments.
        /// </summary>
        public static class ChineseMarketPage
        {
            /// <summary>
            /// 行情预览
            /// </summary>
            public static string MarketView { get { return "Product.MarketView"; } }

            /// <summary>
            /// 行情板块
            /// </summary>
            public static string MarketBlock { get { return "Product.HotBlock"; } }

            /// <summary>
            /// 沪深排行
            /// </summary>
            public static string RankedStocks { get { return "Product.HsA"; } }

            /// <summary>
            /// 自选股
            /// </summary>
            public static string SelfStock { get { return "Product.Favorite"; } }
        }

        /// <summary>
        /// These are public static fields without readonly or const, so any code can assign a
        /// different identifier at runtime and every later reader sees the change.
        /// </summary>
        public static class InformationPage
        {
            public static string InfoIndex = "Product.InfoIndex";
            public static string FavoriteInfo = "Product.FavoriteInfo";
            public static string FinancialHeadlines = "Product.FinancialHeadlines";
            public static string CompanyNews = "Product.CompanyNews";
            public static string FullTimeScroll = "Product.24HourScroll";
            public static string FamousChannel = "Product.FamousChannel";
            public static string SolutionList = "Product.SolutionList";
            public static string BuyNewStock = "Product.BuyNewStock";
            /// <summary>
            /// The spelling ApportunityInfo is part of both the member name and the string value,
            /// so renaming either one changes what callers must match.
            /// </summary>
            public static string ApportunityInfo = "Product.ApportunityInfo";
            public static string Macroeconomic = "Product.Macroeconomic";
            /// <summary>
            /// The same member name in IWenCaiPage holds a different value, "Product.Left.SJZX", so
            /// the two are not interchangeable.
            /// </summary>
            public static string DataCenter = "Product.DataCenter";
        }

        /// <summary>
        /// Values here are const, so they can be used in switch labels and are copied into each
        /// compiling assembly; changing one requires rebuilding the assemblies that use it.
        /// </summary>
        public static class IWenCaiPage
        {
            /// <summary>
            /// 选股中心
            /// </summary>
            public const string SelectStock = "Product.SelectStock";
            //左侧折叠菜单
            /// <summary>
            /// iWenCai
            /// </summary>
            public const string iWenCai = "Product.Left.IWG";
            /// <summary>
            /// 策略广场
            /// </summary>
            public const string Celuegc = "Product.Left.Celuegc";
            /// <summary>
            /// 公告速递
            /// </summary>
            public const string NoticeCenter = "Product.Left.GGSD";
            /// <summary>
            /// 数据中心
            /// </summary>
            public const string DataCenter = "Product.Left.SJZX";
            /// <summary>
            /// 大宗交易
            /// </summary>
            public const string BlockTrade = "Product.Left.DZJY";
            /// <summary>
            /// 龙虎榜
            /// </summary>
            public const string WinnersList = "Product.Left.LHB";
            /// <summary>
            /// 宏观数据
            /// </summary>
            public const string MacroData = "Product.Left.HGSJ";
            /// <summary>
            /// 财经日历
            /// </summary>
            public const string Calenda = "Product.Left.CJRL";
            /// <summary>
            /// 研报中心
            /// </summary>
            public const string ResearchReportCenter = "Product.Left.YBZX";
            /// <summary>
            /// 资金追踪（银)
            /// </summary>
            public const string MoneyTracking = "Product.Left.ZJGZ";
            /// <summary>
            /// 热点雷达
            /// </summary>
            public const string HotWatch = "Product.RDDP";
            /// <summary>
            /// 事件驱动
            /// </summary>
            public const string EventDriver = "Product.SJQD";
            /// <summary>
            /// 个股资金流
            /// </summary>
            public const string StockMoneyStream = "Product.GGZJL";
            /// <summary>
            /// 涡轮魔方
            /// </summary>
            public const string BoardTrade = "Product.WZMM";
            /// <summary>
            /// 融资融券
            /// </summary>
            public const string RZRQ = "Product.RZRQ";
            /// <summary>
            /// 国债收益
            /// </summary>
            public const string GZS = "Product.GZS";
            /// <summary>
            /// 预期视角
            /// </summary>
            public const string YJYG = "Product.YJYG";
            /// <summary>
            /// 基金功
            /// </summary>
            public const string JJG = "Product.JJG";
            /// <summary>
            /// 产品价格
            /// </summary>
            public const string ProductPrice = "Product.CPJG";
        }
    }
}
