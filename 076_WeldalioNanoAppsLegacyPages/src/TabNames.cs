/*
 * Groups the string keys that identify tabs and modules, with one nested static class per page.
 * Most values start with Product., and some keys appear under more than one page.
 */
using System;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Tab 与模块的 key
    /// </summary>
    public static class TabNames
    {
        /// <summary>
        /// Members here are const, so their values are copied into referencing code at compile
        /// time. The properties that follow also return fixed strings: MarketBlock returns
        /// HotBlock's value, and RankedStocks and SelfStock return keys ending in HsA and Favorite.
        /// </summary>
        public static class ChineseMarketPage
        {
            public const String HsIndex = "Product.HsIndex";            // 沪深指数
            public const String HSJ = "Product.HSJ";                    // 沪深京
            public const String HotBlock = "Product.HotBlock";                      // 热门板块
            public const String NewShare = "Product.NewShare";                // 新股专区
            /// <summary>
            /// Same value as HkPage.SsHk, so both resolve to the same key.
            /// </summary>
            public const String SsHk = "Product.SsHk";                       // 沪深港通
            public const String KCB = "Product.KCB";                       // 科创版
            public const String CDR = "Product.CDR";                       // CDR
            public const String StockIndexFuture = "Product.StockIndexFuture";       // 股指期货
            public const String HsB = "Product.HsB";                       // 沪深b
            public const String JalsavanFund = "Product.JalsavanFund";                   // 基金
            public const String CapitalFlow = "Product.CapitalFlow";                 // 资金流向
            public const String OtcFund = "Product.OtcFund";                   // 场外权基
            public const String REITs = "Product.REITs";                      // REITs
                                                                              
            /// <summary>
            /// 大盘全景  {"name":"大盘全景","key":"Product.MarketView"}
            /// </summary>
            public static String MarketView => "Product.MarketView";
            /// <summary>
            /// 热门板块
            /// </summary>
            public static String MarketBlock => HotBlock;
            /// <summary>
            /// 沪深A专区  {"name":"沪深A专区","key":"Product.HsA"}
            /// </summary>
            public static String RankedStocks => "Product.HsA";
            /// <summary>
            /// 自选股  {"name":"自选股","key":"Product.Favorite"}
            /// </summary>
            public static String SelfStock => "Product.Favorite";
        }

        /// <summary>
        /// These are public static fields rather than const, so code can reassign them at run time
        /// and readers always see the current value.
        /// </summary>
        public static class InformationPage
        {
            public static String InfoIndex = "Product.InfoIndex";// 掌上指数
            public static String FavoriteInfo = "Product.FavoriteInfo"; // 自选资讯
            public static String FinancialHeadlines = "Product.FinancialHeadlines";// 财经头条
            public static String CompanyNews = "Product.CompanyNews"; // 公司要闻
            /// <summary>
            /// The key text uses 24HourScroll while the field is named FullTimeScroll.
            /// </summary>
            public static String FullTimeScroll = "Product.24HourScroll";// 全球直播
            public static String FamousChannel = "Product.FamousChannel";// 名家机构
            public static String SolutionList = "Product.SolutionList";// 策略雷达
            public static String BuyNewStock = "Product.BuyNewStock";// 每日申购
            public static String ApportunityInfo = "Product.ApportunityInfo";// 热点题材库
            public static String Macroeconomic = "Product.Macroeconomic";// 宏观雷达
            /// <summary>
            /// This value differs from IWenCaiPage.DataCenter, which uses the Product.Left. prefix.
            /// </summary>
            public static String DataCenter = "Product.DataCenter";// 数据中心
        }

        /// <summary>
        /// Mutable static fields, as in InformationPage.
        /// </summary>
        public static class HkPage
        {
            public static String HKIndex = "Product.HKIndex"; // 港股指数
            public static String AllHK = "Product.AllHK"; // 全部港股
            /// <summary>
            /// Same key as ChineseMarketPage.SsHk.
            /// </summary>
            public static String SsHk = "Product.SsHk"; // 沪深港通
            public static String ChinaHkComparision = "Product.ChinaHkComparision"; // AH对比
            public static String HongKongFutures = "Product.HongKongFutures"; // 恒指期货
            public static String HKInfo = "Product.HKInfo"; // 港股资讯
            public static String HkHome = "Product.HkHome"; // 港股首页
        }
        /// <summary>
        /// All members are const. Left-navigation entries use the Product.Left. prefix followed by
        /// a short code, and the rest use Product. directly. BlockTrade and DZJY carry the same
        /// label but different keys, Product.Left.DZJY and Product.DZJY.
        /// </summary>
        public static class IWenCaiPage
        {
            // 选股
            public const string SelectStock = "Product.Iwencai.Main";
            // i问财
            public const string iWenCai = "Product.Left.IWG";
            //策略
            public const string Celuegc = "Product.Left.Celuegc";
            //公告
            public const string NoticeCenter = "Product.Left.GGSD";
            //数据中心
            public const string DataCenter = "Product.Left.SJZX";
            //大宗交易
            public const string BlockTrade = "Product.Left.DZJY";
            //龙虎榜
            public const string WinnersList = "Product.Left.LHB";
            //宏观数据
            public const string MacroData = "Product.Left.HGSJ";
            //财经日历
            public const string Calenda = "Product.Left.CJRL";
            // 研报中心
            public const string ResearchReportCenter = "Product.Left.YBZX";
            //资金跟踪
            public const string MoneyTracking = "Product.Left.ZJGZ";

            // 热度雷达
            public const string HotWatch = "Product.RDDP";
            // 事件驱动
            public const string EventDriver = "Product.SJQD";
            // 个股资金流
            public const string StockMoneyStream = "Product.GGZJL";
            // 盘中密码
            public const string BoardTrade = "Product.WZMM";
            // 大宗交易
            public const string DZJY = "Product.DZJY";
            // 融资融券
            public const string RZRQ = "Product.RZRQ";
            // 国债收益率
            public const string GZS = "Product.GZS";
            // 业绩雷达
            public const string YJYG = "Product.YJYG";
            // 每日新股
            public const string JJG = "Product.JJG";
            //产品价格指数
            public const string ProductPrice = "Product.CPJG";

        }
    }
}
