/*
 * Keeps the application's current navigation path and per-module paths as static state, and turns
 * them into analytics events sent through WeldalioBratenor.Current, each also written to
 * EncryptLog. The static constructor seeds the path with the favourites page and gives
 * BratenorData delegates that supply time, theme, user, QsId and current-security values. Callers
 * set path levels with SetCurPath or BRATENORSendNavigation, and SendPathAction rewrites level 0
 * to its PathNodes display name before sending, so later comparisons see display names. The Send
 * methods build a list made of a page label and then the non-empty action names, choose show,
 * status, display or action from their arguments, and log the list through RecordBratenorLog.
 * SendActionOnce uses ShieldingMarkList and a one-shot timer to suppress a repeated mark for five
 * minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Internals;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.Util;
using Jalsavan.Sdk;
using Flight.API;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// All members are static, so every caller shares one state: cur_page_path and ModulePathPair
    /// are changed in place by the setters and read by the Send methods, and current_security feeds
    /// the security delegates handed to BratenorData.
    /// </summary>
    public static class BratenorControl
    {
        /// <summary>
        /// Maps page and product keys to an Id, a display name and a name. Lookups go by the
        /// dictionary key: PageToDisplay uses DisplayName, and Is_Module_In_Current_Page uses Name
        /// and DisplayName.
        /// Keys must be unique, or the static initialiser throws.
        /// </summary>
        public static readonly Dictionary<string, Info> PathNodes = new Dictionary<string, Info>()
        {
            { PageNames.GlobalPage, new Info(){Id = 0, DisplayName = "全局", Name = PageNames.GlobalPage } },
            { PageNames.FavouritesPage, new Info(){Id = 1, DisplayName = "自选", Name = PageNames.FavouritesPage } },
            { PageNames.QuotationPage, new Info(){Id = 2, DisplayName = "个股", Name= PageNames.QuotationPage } },
            { PageNames.ChineseMarketPage, new Info(){Id = 3, DisplayName = "沪深", Name= PageNames.ChineseMarketPage } },
            { PageNames.HkPage, new Info(){Id = 4, DisplayName = "港股", Name= PageNames.HkPage } },
            { PageNames.UsaPage, new Info(){Id = 5, DisplayName = "美股", Name= PageNames.UsaPage } },
            { PageNames.UkPage, new Info(){Id = 6, DisplayName = "英股", Name= PageNames.UkPage } },
            { PageNames.GlobalMarketPage, new Info(){Id = 7, DisplayName = "环球", Name= PageNames.GlobalMarketPage } },
            { PageNames.NewThreeBoardPage, new Info(){Id = 8, DisplayName = "新三板", Name= PageNames.NewThreeBoardPage } },
            { PageNames.FuturesPage, new Info(){Id = 9, DisplayName = "期货", Name= PageNames.FuturesPage } },
            { PageNames.ShangHaiGoldPage, new Info(){Id = 10, DisplayName = "现货", Name= PageNames.ShangHaiGoldPage } },
            { PageNames.ForeignExchangePage, new Info(){Id = 12, DisplayName = "外汇", Name= PageNames.ForeignExchangePage } },
            { PageNames.InfoPage, new Info(){Id = 15, DisplayName = "资讯", Name= PageNames.InfoPage } },
            { PageNames.TradePage, new Info(){Id = 16, DisplayName = "交易", Name= PageNames.TradePage} },
            { PageNames.MultiStockPage, new Info(){Id = 17, DisplayName = "多股同列", Name= PageNames.MultiStockPage} },
            { PageNames.SuperTradePage, new Info(){Id = 18, DisplayName = "超级盘口", Name= PageNames.SuperTradePage} },
            { PageNames.OptionPage, new Info(){Id = 18, DisplayName = "期权", Name= PageNames.OptionPage} },
            { PageNames.OuterDisePage, new Info(){Id = 18, DisplayName = "外盘", Name= PageNames.OuterDisePage} },
            { PageNames.FuturesDiyPage, new Info(){Id = 19, DisplayName = "自定义", Name= PageNames.FuturesDiyPage} },
            { PageNames.TradeDetailPage, new Info(){Id = 20, DisplayName = "成交明细", Name= PageNames.TradeDetailPage} },

            { "Product.Favorite", new Info(){Id = 4096, DisplayName = "自选股", Name= "Product.Favorite" } },
            { "Product.FavoriteBlock", new Info(){Id = 4097, DisplayName = "自选板块", Name= "Product.FavoriteBlock" } },
            { "Product.MyMainPage", new Info(){Id = 4098, DisplayName = "无敌首页", Name= "Product.MyMainPage" } },
            { "Product.StrageItem", new Info(){Id = 4099, DisplayName = "策略板块", Name= "Product.StrageItem" } },
            { "Product.InterlligentGroupingItem", new Info(){Id = 4100, DisplayName = "智能分组", Name= "Product.InterlligentGroupingItem" } },
            { "Product.BlockSameColItem", new Info(){Id = 4101, DisplayName = "板块同列", Name= "Product.BlockSameColItem" } },
            { "Product.Recent", new Info(){Id = 4102, DisplayName = "最近浏览", Name= "Product.Recent" } },
            { "Product.HsIndex", new Info(){Id = 4103, DisplayName = "沪深指数", Name= "Product.HsIndex" } },
            { "Product.MarketView", new Info(){Id = 4104, DisplayName = "沪深全景", Name = "Product.MarketView" } },
            { "Product.HsA", new Info(){Id = 4105, DisplayName = "沪深A股", Name = "Product.HsA" } },
            { "Product.HotBlock", new Info(){Id = 4106, DisplayName = "板块热点", Name = "Product.HotBlock"} },
            { "Product.NewShare", new Info(){Id = 4107, DisplayName = "沪深新股", Name = "Product.NewShare"} },
            { "Product.SsHk", new Info(){Id = 4108, DisplayName = "沪深港通", Name = "Product.SsHk"} },
            { "Product.HKStock", new Info(){Id = 4108, DisplayName = "港股", Name = "Product.HKStock"} },
            { "Product.KCB", new Info(){Id = 4109, DisplayName = "科创板", Name = "Product.KCB"} },
            { "Product.CDR", new Info(){Id = 4110, DisplayName = "CDR", Name = "Product.CDR"} },
            { "Product.StockIndexFuture", new Info(){Id = 4111, DisplayName = "股指期货", Name = "Product.StockIndexFuture"} },
            { "Product.HsB", new Info(){Id = 4112, DisplayName = "沪深B股", Name = "Product.HsB"} },
            { "Product.KCB_Home", new Info(){Id = 4113, DisplayName = "综合页", Name = "Product.KCB_Home"} },
            { "Product.KCB_Stock", new Info(){Id = 4114, DisplayName = "股票", Name = "Product.KCB_Stock"} },
            { "Product.KCB_CDR_Stock", new Info(){Id = 4241, DisplayName = "科创板CDR", Name = "Product.KCB_CDR_Stock"} },
            { "Product.CapitalFlow", new Info(){Id = 4242, DisplayName = "资金流向", Name = "Product.CapitalFlow"} },
            { "Product.MultipleContract", new Info(){Id = 4243, DisplayName = "多品种同列", Name = "Product.MultipleContract"} },
            { "Product.Bottom.VolumeStatistic", new Info(){Id = 4244, DisplayName = "价量", Name = "Product.Buttom.VolumeStatistic"} },

            { "Product.Left.HGSJ", new Info(){Id = 4115, DisplayName = "宏观数据", Name = "Product.Left.HGSJ"} },
            { "Product.Left.GGSD", new Info(){Id = 4116, DisplayName = "公告速递", Name = "Product.Left.GGSD"} },
            { "Product.Left.YBZX", new Info(){Id = 4117, DisplayName = "研报中心", Name = "Product.Left.YBZX"} },
            { "Product.Left.DZJY", new Info(){Id = 4118, DisplayName = "大宗交易", Name = "Product.Left.DZJY"} },
            { "Product.Left.SJZX", new Info(){Id = 4119, DisplayName = "数据中心", Name = "Product.Left.SJZX"} },
            { "Product.SelectStock", new Info(){Id = 4120, DisplayName = "选股", Name = "Product.SelectStock" } },
            { "Product.SJQD", new Info(){Id = 4353, DisplayName = "事件驱动", Name = "Product.SJQD" } },
            { "Product.WZMM", new Info(){Id = 4354, DisplayName = "外资买卖", Name = "Product.WZMM" } },
            { "Product.GGZJL", new Info(){Id = 4355, DisplayName = "个股资金流", Name = "Product.GGZJL" } },
            { "Product.YJYG", new Info(){Id = 4356, DisplayName = "业绩预告", Name = "Product.YJYG" } },
            { "Product.JJG", new Info(){Id = 4357, DisplayName = "解禁股", Name = "Product.JJG" } },
            { "Product.RDDP", new Info(){Id = 4358, DisplayName = "热点盯盘", Name = "Product.RDDP" } },
            { "Product.CPJG", new Info(){Id = 4359, DisplayName = "产品价格", Name = "Product.CPJG" } },
            { "Product.RZRQ", new Info(){Id = 4360, DisplayName = "融资融券", Name = "Product.RZRQ" } },
            { "Product.GZS", new Info(){Id = 4361, DisplayName = "高转送", Name = "Product.GZS" } },


            { "Product.Left.LHB", new Info(){Id = 4121, DisplayName = "龙虎榜", Name = "Product.Left.LHB"} },

            { "Product.Left.IWG", new Info(){Id = 4122, DisplayName = "i问股", Name = "Product.Left.IWG"} },
            { "Product.Left.ZJGZ", new Info(){Id = 4123, DisplayName = "资金跟踪", Name = "Product.Left.ZJGZ"} },
            { "Product.Left.CJRL", new Info(){Id = 4124, DisplayName = "财经日历", Name = "Product.Left.CJRL"} },
            { "Product.AllUsa", new Info(){Id = 4125, DisplayName = "全部美股", Name = "Product.AllUsa"} },
            { "Common.UsaBPCFG", new Info(){Id = 4126, DisplayName = "标普成份股", Name = "Common.UsaBPCFG"} },
            { "Common.UsaDZCFG", new Info(){Id = 4127, DisplayName = "道指成份股", Name = "Common.UsaDZCFG"} },
            { "Common.UsaNZCFG", new Info(){Id = 4128, DisplayName = "纳指成份股", Name = "Common.UsaNZCFG"} },
            { "Product.WellKnownUsa", new Info(){Id = 4129, DisplayName = "知名美股", Name = "Product.WellKnownUsa"} },
            { "Common.UsaZGG", new Info(){Id = 4130, DisplayName = "中概股", Name = "Common.UsaZGG"} },

            { "Product.BiddingAll", new Info(){Id = 4131, DisplayName = "全部", Name = "Product.BiddingAll"} },
            { "Product.BiddingBaseLayer", new Info(){Id = 4132, DisplayName = "集合竞价转让-基础层", Name = "Product.BiddingBaseLayer"} },
            { "Product.BiddingNewLayer", new Info(){Id = 4133, DisplayName = "集合竞价转让-创新层", Name = "Product.BiddingNewLayer"} },

            { "Product.MarketMakingLayerAll", new Info(){Id = 4134, DisplayName = "全部", Name = "Product.MarketMakingLayerAll"} },
            { "Product.MarketMakingLayerBase", new Info(){Id = 4135, DisplayName = "做市转让-基础层", Name = "Product.MarketMakingLayerBase"} },
            { "Product.MarketMakingLayerNew", new Info(){Id = 4136, DisplayName = "做市转让-创新层", Name = "Product.MarketMakingLayerNew"} },

            { "Product.TreasuryBondFutrues", new Info(){Id = 4137, DisplayName = "国债期货", Name = "Product.TreasuryBondFutrues"} },

            { "Product.ShangFutures", new Info(){Id = 4138, DisplayName = "上期所", Name = "Product.ShangFutures"} },
            { "Product.DaShangFutures", new Info(){Id = 4139, DisplayName = "大商所", Name = "Product.DaShangFutures"} },
            { "Product.ZhengShangFutures", new Info(){Id = 4140, DisplayName = "郑商所", Name = "Product.ZhengShangFutures"} },

            { "Product.NightPlate", new Info(){Id = 4141, DisplayName = "上期夜盘", Name = "Product.NightPlate"} },
            { "Product.DaShangNight", new Info(){Id = 4142, DisplayName = "大商夜盘", Name = "Product.DaShangNight"} },
            { "Product.ZhengShangNight", new Info(){Id = 4143, DisplayName = "郑商夜盘", Name = "Product.ZhengShangNight"} },

            { "Product.ForeignDiskFuture", new Info(){Id = 4144, DisplayName = "外盘期货连续", Name = "Product.ForeignDiskFuture"} },
            { "Product.ShanghaiEngery", new Info(){Id = 4368, DisplayName = "上能源", Name = "Product.ShanghaiEngery"} },
            { "Product.NYMEX", new Info(){Id = 4145, DisplayName = "纽约NYMEX", Name = "Product.NYMEX"} },
            { "Product.COMEX", new Info(){Id = 4146, DisplayName = "纽约COMEX", Name = "Product.COMEX"} },
            { "Product.CBOT", new Info(){Id = 4147, DisplayName = "芝加哥CBOT", Name = "Product.CBOT"} },
            { "Product.LondonICE", new Info(){Id = 4148, DisplayName = "伦敦ICE", Name = "Product.LondonICE"} },
            { "Product.NewYorkICE", new Info(){Id = 4149, DisplayName = "纽约ICE", Name = "Product.NewYorkICE"} },
            { "Product.LME", new Info(){Id = 4150, DisplayName = "伦敦有色", Name = "Product.LME"} },
            { "Product.SGX", new Info(){Id = 4151, DisplayName = "新加坡SGX", Name = "Product.SGX"} },
            { "Product.BMD", new Info(){Id = 4152, DisplayName = "马来西亚BMD", Name = "Product.BMD"} },
            { "Product.HongKongFutures", new Info(){Id = 4410, DisplayName = "香港HKEX", Name = "Product.HongKongFutures"} },
            { "Product.HongKongFutures.Index", new Info(){Id = 4411, DisplayName = "指数期货", Name = "Product.HongKongFutures.Index"} },
            { "Product.HongKongFutures.Stock", new Info(){Id = 4412, DisplayName = "股票期货", Name = "Product.HongKongFutures.Stock"} },
            { "Product.HongKongFutures.InterestRate", new Info(){Id = 4413, DisplayName = "利率期货", Name = "Product.HongKongFutures.InterestRate"} },
            { "Product.HongKongFutures.OtherMarket", new Info(){Id = 4414, DisplayName = "其他期货", Name = "Product.HongKongFutures.OtherMarket"} },
            { "Product.HongKongFutures.Commodity", new Info(){Id = 4413, DisplayName = "商品期货", Name = "Product.HongKongFutures.Commodity"} },
            { "Product.HongKongFutures.Exchange", new Info(){Id = 4414, DisplayName = "汇率期货", Name = "Product.HongKongFutures.Exchange"} },
            { "Product.ShanghaiStockExchange", new Info(){Id = 4153, DisplayName = "沪股通", Name = "Product.ShanghaiStockExchange"} },
            { "Product.ShenStockExchange", new Info(){Id = 4154, DisplayName = "深股通", Name = "Product.ShenStockExchange"} },
            { "Product.HkExchangeShanghai", new Info(){Id = 4155, DisplayName = "港股通-沪市", Name = "Product.HkExchangeShanghai"} },
            { "Product.HkExchangeShen", new Info(){Id = 4156, DisplayName = "港股通-深市", Name = "Product.HkExchangeShen"} },

            { "Product.shxlIndex", new Info(){Id = 4157, DisplayName = "上证系列指数", Name = "Product.shxlIndex"} },
            { "Product.zzxlIndex", new Info(){Id = 4158, DisplayName = "中证系列指数", Name = "Product.zzxlIndex"} },
            { "Product.szxlIndex", new Info(){Id = 4159, DisplayName = "深证系列指数", Name = "Product.szxlIndex"} },
            { "Product.JalsavanFund", new Info(){Id = 4160, DisplayName = "同花顺基金", Name = "Product.JalsavanFund"} },
            { "Product.REITs", new Info(){DisplayName = "REITs", Name = "Product.REITs"} },
            { "Product.REITsHS", new Info(){DisplayName = "REITsHS", Name = "Product.REITsHS"} },
            { "Product.REITsH", new Info(){DisplayName = "REITsH", Name = "Product.REITsH"} },
            { "Product.REITsS", new Info(){DisplayName = "REITsS", Name = "Product.REITsS"} },

            { "Product.HA", new Info(){Id = 4161, DisplayName = "沪市A股", Name = "Product.HA"} },
            { "Product.SA", new Info(){Id = 4162, DisplayName = "深市A股", Name = "Product.SA"} },
            { "Product.SME", new Info(){Id = 4163, DisplayName = "中小板", Name = "Product.SME"} },
            { "Product.StartUp", new Info(){Id = 4164, DisplayName = "创业板", Name = "Product.StartUp"} },
            { "Product.Risk", new Info(){Id = 4165, DisplayName = "风险警示", Name = "Product.Risk"} },
            { "Product.Delisting", new Info(){Id = 4166, DisplayName = "退市整理", Name = "Product.Delisting"} },
            { "Product.LimitUpperStock", new Info(){Id = 4166, DisplayName = "涨停个股", Name = "Product.LimitUpperStock"} },
            { "Product.BoomBorderStock", new Info(){Id = 4166, DisplayName = "炸板个股", Name = "Product.BoomBorderStock"} },

            { "Product.OtcFund", new Info(){Id = 4244, DisplayName = "场外基金", Name = "Product.OtcFund"} },
            { "Product.Security_Otc_Fund", new Info(){Id = 4244, DisplayName = "股票型开放式基金", Name = "Product.Security_Otc_Fund"} },
            { "Product.Bond_Otc_Fund", new Info(){Id = 4244, DisplayName = "债券型开放式基金", Name = "Product.Bond_Otc_Fund"} },
            { "Product.Currency_Otc_Fund", new Info(){Id = 4244, DisplayName = "货币型开放式基金", Name = "Product.Currency_Otc_Fund"} },
            { "Product.JalsavanIndex", new Info(){Id = 4167, DisplayName = "同花顺指数", Name = "Product.JalsavanIndex"} },
            { "Product.IndustryIndex", new Info(){Id = 4168, DisplayName = "行业指数", Name = "Product.IndustryIndex"} },
            { "Product.Concept", new Info(){Id = 4169, DisplayName = "概念指数", Name = "Product.Concept"} },
            { "Product.WindDirection", new Info(){Id = 4170, DisplayName = "大盘风向", Name = "Product.WindDirection"} },

            { "Product.Region", new Info(){Id = 4171, DisplayName = "地域指数", Name = "Product.Region"} },
            { "Product.CDR.HS", new Info(){Id = 4172, DisplayName = "沪深CDR", Name = "Product.CDR.HS"} },
            { "Product.CDR.HLT", new Info(){Id = 4173, DisplayName = "沪伦通CDR", Name = "Product.CDR.HLT"} },
            { "Product.HB", new Info(){Id = 4174, DisplayName = "沪市B股", Name = "Product.HB"} },
            { "Product.SB", new Info(){Id = 4175, DisplayName = "深市B股", Name = "Product.SB"} },
            { "Product.HSClosedEndFund", new Info(){Id = 4176, DisplayName = "沪深封闭基金", Name = "Product.HSClosedEndFund"} },
            { "Product.ShanghaiClosedEndFund", new Info(){Id = 4177, DisplayName = "上海封闭基金", Name = "Product.ShanghaiClosedEndFund"} },
            { "Product.SClosedEndFund", new Info(){Id = 4178, DisplayName = "深圳封闭基金", Name = "Product.SClosedEndFund"} },
            { "Product.ETFFund", new Info(){Id = 4179, DisplayName = "ETF基金", Name = "Product.ETFFund"} },
            { "Product.LofsBlock", new Info(){Id = 4180, DisplayName = "lofs板块", Name = "Product.LofsBlock"} },
            { "Product.T0Fund", new Info(){Id = 4181, DisplayName = "t+0基金", Name = "Product.T0Fund"} },
            { "Product.ClassifcationFund", new Info(){Id = 4182, DisplayName = "分级基金", Name = "Product.ClassifcationFund"} },
            { "Product.BigPublicOffering", new Info(){Id = 4183, DisplayName = "大公募", Name = "Product.BigPublicOffering"} },
            { "Product.SmallPublicOffering", new Info(){Id = 4184, DisplayName = "小公募", Name = "Product.SmallPublicOffering"} },
            { "Product.JigouSmallPublicOffering", new Info(){Id = 4185, DisplayName = "机构小公募", Name = "Product.JigouSmallPublicOffering"} },
            { "Product.AllHK", new Info(){Id = 4186, DisplayName = "全部港股", Name = "Product.AllHK"} },
            { "Product.HK_HCG", new Info(){Id = 4186, DisplayName = "红筹股", Name = "Product.HK_HCG"} },
            { "Product.HK_GQHG", new Info(){Id = 4186, DisplayName = "国企H股", Name = "Product.HK_GQHG"} },
            { "Product.HK_HZCFG", new Info(){Id = 4186, DisplayName = "恒指成分股", Name = "Product.HK_HZCFG"} },
            { "Product.HKZB", new Info(){Id = 4186, DisplayName = "港股主板", Name = "Product.HKZB"} },
            { "Product.HKCYB", new Info(){Id = 4186, DisplayName = "港股创业板", Name = "Product.HKCYB"} },
            { "Product.HKIndex", new Info(){Id = 4186, DisplayName = "港股指数", Name = "Product.HKIndex"} },
            { "Product.HKAllIndex", new Info(){Id = 4186, DisplayName = "港股指数", Name = "Product.HKAllIndex"} },
            { "Product.HKXHIndex", new Info(){Id = 4186, DisplayName = "香港上市指数", Name = "Product.HKXHIndex"} },
            { "Product.HKNDIndex", new Info(){Id = 4186, DisplayName = "内地上市指数", Name = "Product.HKNDIndex"} },
            { "Product.HKCrossIndex", new Info(){Id = 4186, DisplayName = "跨市场指数", Name = "Product.HKCrossIndex"} },
            { "Product.HKYSP", new Info(){Id = 4186, DisplayName = "香港衍生品", Name = "Product.HKYSP"} },
            { "Product.HKNXZ", new Info(){Id = 4186, DisplayName = "港股牛熊证", Name = "Product.HKNXZ"} },
            { "Product.HKRZG", new Info(){Id = 4186, DisplayName = "港股认股证", Name = "Product.HKRZG"} },

            { "Product.ChinaHkComparision", new Info(){Id = 4187, DisplayName = "中港对比", Name = "Product.ChinaHkComparision"} },
            { "Product.HKInfo", new Info(){Id = 4188, DisplayName = "港股资讯", Name = "Product.HKInfo"} },

            { "Product.UsaHome", new Info(){Id = 4189, DisplayName = "美股全景", Name = "Product.UsaHome"} },
            { "Product.Usa", new Info(){Id = 4190, DisplayName = "美股", Name = "Product.Usa"} },

            { "Product.AllUK", new Info(){Id = 4191, DisplayName = "全部英股", Name = "Product.AllUK"} },
            { "Product.WellKnownUK", new Info(){Id = 4192, DisplayName = "知名英股", Name = "Product.WellKnownUK"} },
            { "Product.enGDR", new Info(){Id = 4193, DisplayName = "伦交所GDR", Name = "Product.enGDR"} },
            { "Product.cnGDR", new Info(){Id = 4194, DisplayName = "沪伦通GDR", Name = "Product.cnGDR"} },

            { "Product.GlobalIndex", new Info(){Id = 4195, DisplayName = "环球指数", Name = "Product.GlobalIndex"} },

            { "Product.ThreNewBoardIndex", new Info(){Id = 4196, DisplayName = "股转指数", Name = "Product.ThreNewBoardIndex"} },
            { "Product.BShareDelisting", new Info(){Id = 4197, DisplayName = "B股退市", Name = "Product.BShareDelisting"} },
            { "Product.BaseLayer", new Info(){Id = 4198, DisplayName = "基础层", Name = "Product.BaseLayer"} },
            { "Product.AShareDelisting", new Info(){Id = 4199, DisplayName = "A股退市", Name = "Product.AShareDelisting"} },
            { "Product.FirstHang", new Info(){Id = 4200, DisplayName = "首发挂牌", Name = "Product.FirstHang"} },
            { "Product.AddHang", new Info(){Id = 4201, DisplayName = "增发挂牌", Name = "Product.AddHang"} },
            { "Product.PreferredStock", new Info(){Id = 4202, DisplayName = "优先股", Name = "Product.PreferredStock"} },
            { "Product.BiddingTransfer", new Info(){Id = 4203, DisplayName = "集合竞价转让", Name = "Product.BiddingTransfer"} },
            { "Product.NewLayer", new Info(){Id = 4204, DisplayName = "创新层", Name = "Product.NewLayer"} },
            { "Product.MarketMakingLayer", new Info(){Id = 4205, DisplayName = "做市转让", Name = "Product.MarketMakingLayer"} },
            { "Product.NewThreeMainPage", new Info(){Id = 4206, DisplayName = "股转综合页", Name = "Product.NewThreeMainPage"} },

            { "Product.NightFutures", new Info(){Id = 4207, DisplayName = "期货夜盘", Name = "Product.NightFutures"} },
            { "Product.Option", new Info(){Id = 4208, DisplayName = "期权", Name = "Product.Option"} },
            { "Product.Gold", new Info(){Id = 4209, DisplayName = "中金所", Name = "Product.Gold"} },
            { "Product.FuturePageZLHY", new Info(){Id = 4210, DisplayName = "主力合约", Name = "Product.FuturePageZLHY"} },
            { "Product.MultipleFuturePage", new Info(){Id = 4211, DisplayName = "期货全景", Name = "Product.MultipleFuturePage"} },

            { "Product.Foreign", new Info(){Id = 4212, DisplayName = "境外交易所", Name = "Product.Foreign"} },

            { "Common.MyFavourite", new Info(){Id = 4213, DisplayName = "自选股", Name = "Common.MyFavourite"} },
            { "Product.ShanghaiGold", new Info(){Id = 4214, DisplayName = "上海黄金", Name = "Product.ShanghaiGold"} },
            { "Product.BuyBack", new Info(){Id = 4215, DisplayName = "回购", Name = "Product.BuyBack"} },
            { "Product.Convertible", new Info(){Id = 4216, DisplayName = "可转债", Name = "Product.Convertible"} },
            { "Product.EnterpriseBond", new Info(){Id = 4217, DisplayName = "企业债", Name = "Product.EnterpriseBond"} },
            { "Product.ShangBonds", new Info(){Id = 4218, DisplayName = "上证债券", Name = "Product.ShangBonds"} },
            { "Product.NationalBonds", new Info(){Id = 4219, DisplayName = "国债", Name = "Product.NationalBonds"} },
            { "Product.ShenBonds", new Info(){Id = 4220, DisplayName = "深证债券", Name = "Product.ShenBonds"} },
            { "Product.Municipals", new Info(){Id = 4221, DisplayName = "地方债", Name = "Product.Municipals"} },
            { "Product.DebtBonds", new Info(){Id = 4222, DisplayName = "贴债", Name = "Product.DebtBonds"} },
            { "Product.ReverseRate", new Info(){Id = 4223, DisplayName = "反向汇率", Name = "Product.ReverseRate"} },
            { "Product.BaseExchangeRate", new Info(){Id = 4224, DisplayName = "基本汇率", Name = "Product.BaseExchangeRate"} },
            { "Product.CrossRate", new Info(){Id = 4225, DisplayName = "交叉汇率", Name = "Product.CrossRate"} },


            { "Product.Strategic", new Info(){Id = 4226, DisplayName = "策略宝", Name = "Product.Strategic"} },
            { "Product.Iwencai", new Info(){Id = 4227, DisplayName = "i问财", Name = "Product.Iwencai"} },
            { "Product.Iwencai.Main", new Info(){Id = 4228, DisplayName = "首页", Name = "Product.Iwencai.Main"} },
            { "Product.LiveShow", new Info(){Id = 4229, DisplayName = "直播", Name = "Product.LiveShow"} },
            { "Product.Info", new Info(){Id = 4230, DisplayName = "资讯", Name = "Product.Info"} },
            { "Product.Queue", new Info(){Id = 4231, DisplayName = "买卖队列", Name = "Product.Queue"} },
            { "Product.YanBao", new Info(){Id = 4232, DisplayName = "研报", Name = "Product.YanBao"} },
            { "Product.InfoIndustry", new Info(){Id = 4233, DisplayName = "行业资讯", Name = "Product.InfoIndustry"} },
            { "Product.RelativeQuotation", new Info(){Id = 4234, DisplayName = "关联报价", Name = "Product.RelativeQuotation"} },
            { "Product.MarketAnalysis", new Info(){Id = 4236, DisplayName = "盘面分析", Name = "Product.MarketAnalysis"} },
            { "Product.Seats", new Info(){Id = 4237, DisplayName = "券商席位", Name = "Product.Seats"} },
            { "Product.HsList", new Info(){Id = 4239, DisplayName = "沪深列表", Name = "Product.HsList"} },
            { "Product.Watch", new Info(){Id = 4240, DisplayName = "盯盘助手", Name = "Product.Watch"} },

            { "Product.FutureIndustrtCategray", new Info(){Id = 4352, DisplayName = "行业分类", Name =  "Product.FutureIndustrtCategray" }},
            { "Product.ZTGG", new Info(){Id = 4353, DisplayName = "涨停个股", Name =  "Product.ZTGG" }},
            { "Product.ZBGG", new Info(){Id = 4354, DisplayName = "炸板个股", Name =  "Product.ZBGG" }},
            { "Product.FutureTrade", new Info(){Id = 4355, DisplayName = "期货交易", Name =  "Product.FutureTrade" }},

            { "Product.BetterSelectLayer", new Info(){Id = 4612, DisplayName = "精选层", Name =  "Product.BetterSelectLayer"}},
            { "Product.ContinuousBid", new Info(){Id = 4613, DisplayName = "连续竞价", Name =  "Product.ContinuousBid"}},
            { "Product.IssuingTransaction", new Info(){Id = 4614, DisplayName = "发行业务", Name =  "Product.IssuingTransaction"}},

            { "Product.LondonGold", new Info { Id = 4355 , DisplayName = "伦敦金" , Name = "Product.LondonGold"}},
            { "Product.NightZLHY", new Info { Id = 4362 , DisplayName = "夜盘主力" , Name = "Product.NightZLHY"}},
            { "Product.FuturePageQBZL", new Info { Id = 4363 , DisplayName = "全部主力" , Name = "Product.FuturePageQBZL"}},

            { "Product.TemplateSelect", new Info { Id = 4364 , DisplayName = "选择模板" , Name = "Product.TemplateSelect"}},
            { "Product.SystemSetting", new Info { Id = 4365 , DisplayName = "系统设置" , Name = "Product.SystemSetting"}},
            { "Product.BzArbitrage", new Info { Id = 4366 , DisplayName = "标准套利" , Name = "Product.BzArbitrage"}},
            { "Product.ZsArbitrage", new Info { Id = 4366 , DisplayName = "郑商套利" , Name = "Product.ZsArbitrage"}},
            { "Product.DsArbitrage", new Info { Id = 4366 , DisplayName = "大商套利" , Name = "Product.DsArbitrage"}},
            { "Product.GuangFutures", new Info { Id = 4367 , DisplayName = "广期所" , Name = "Product.GuangFutures"}},
            { "Product.GqArbitrage", new Info { Id = 4367 , DisplayName = "广期套利" , Name = "Product.GqArbitrage"}},
            { "Product.FuturesCommodityIndex", new Info { Id = 4367 , DisplayName = "商品指数" , Name = "Product.FuturesCommodityIndex"}},
            { "Product.HotKeys", new Info { Id = 4366 , DisplayName = "快捷键" , Name = "Product.HotKeys"} },
            { "MiddlePlatformAdvertisementExposure", new Info { Id = 4366 , DisplayName = "adm" , Name = "MiddlePlatformAdvertisementExposure"} },
            { "MiddlePlatformAdvertisementClickOrClose", new Info { Id = 4366 , DisplayName = "admc" , Name = "MiddlePlatformAdvertisementClickOrClose"} },
        };

        private static int m_action_rank = 0;
        public static bool IsMiniAppNarrow = false;

        /// <summary>
        /// Static field initialisers run before this body, so cur_page_path and PathNodes already
        /// exist when SetCurPath is called here. The BratenorData members below receive method
        /// groups rather than values, so time, theme, user, QsId and security are computed each
        /// time a delegate is invoked, not once at type initialisation.
        /// </summary>
        static BratenorControl()
        {
            // Level 0 gets the favourites page key and levels 1 to 3 are cleared; passing false
            // keeps the type initialiser from sending an event.
            SetCurPath(0, PageNames.FavouritesPage, false);
            Weldalio.Bratenor.BratenorData.SoftwareVersion = ApplicationHelper.GetExeVersion();
            Weldalio.Bratenor.BratenorData.OsVersion = Helpers.GetWindowsVersionName();
            Weldalio.Bratenor.BratenorData.OpTime = GetOpTime;
            // The default mark is kept unless the API product type is Smt, in which case the next
            // line replaces it.
            Weldalio.Bratenor.BratenorData.Mark = "hevofuture";
            if (ApiController.Instance.ProductType == Flight.API.ProductType.Smt)
                Weldalio.Bratenor.BratenorData.Mark = "hevofuture_smt";
            Weldalio.Bratenor.BratenorData.ThemeType = GetThemeType;
            Weldalio.Bratenor.BratenorData.UserId = GetUserId;
            Weldalio.Bratenor.BratenorData.QsId = GetQsId;
            Weldalio.Bratenor.BratenorData.Security_Code = GetSecurityCode;
            Weldalio.Bratenor.BratenorData.Security_Market = GetSecurityMarket;
        }

        //当前路径
        internal static string[] cur_page_path = new string[] { "", "", "", "" };

        /// <summary>
        /// 获取当前路径
        /// </summary>
        public static string GetCurPath(int index)
        {
            // Any index at or past the end gets an empty string instead of an exception. With four
            // slots, index 3 returns the last slot and index 4 returns empty; a negative index
            // still throws.
            if (index <= cur_page_path.Length - 1)
                return cur_page_path[index];
            else
                return string.Empty;
        }
        /// <summary>
        /// 获取当前路径
        /// </summary>
        public static string GetCurrentPath()
        {
            // Empty slots are kept, so the separators stay in place: slots {"A","B","",""} give
            // "A-B--".
            return string.Join("-", cur_page_path);
        }

        /// <summary>
        /// 设置当前路径
        /// </summary>
        public static void SetCurPath(int index, string value, bool is_push = false)
        {
            // Every slot from index to the end is cleared, and then only slot index takes the new
            // value, so setting a level drops all deeper levels. Example: {"A","B","C","D"} with
            // SetCurPath(1, "X") becomes {"A","X","",""}. An index of 4 or more changes nothing,
            // and a negative index throws on the first write.
            for (int i = index; i < cur_page_path.Length; i++)
            {
                cur_page_path[i] = string.Empty;
                if (i == index) cur_page_path[i] = value;
            }
            // The path is sent only when asked for. SendPathAction also rewrites level 0 to its
            // display name, so a push changes what later reads of level 0 return.
            if (is_push)
                SendPathAction();
        }

        public static bool is_new_user = false;

        /// <summary>
        /// 判断当前页面是否是某个页面
        /// </summary>
        public static bool IsCurrent(string pageName)
        {
            // Only level 0 is compared, by exact ordinal match. After SendPathAction that slot
            // holds a display name, so a key passed here is also compared by its display name.
            return cur_page_path[0].Equals(pageName)
                || (pageName != null && cur_page_path[0].Equals(PageToDisplay(pageName)));
        }
        /// <summary>
        /// Per module key, holds that module's path entries. Entry 0 is the page label that
        /// Is_Module_In_Current_Page and SendActionByModulePath read.
        /// </summary>
        private static Dictionary<string, List<string>> ModulePathPair = new Dictionary<string, List<string>>();
        /// <summary>
        /// Stores a module's path entry. For level 0, an empty path copies the current page's
        /// level-0 slot, and a non-empty path must be a PathNodes key whose DisplayName is stored,
        /// or the lookup throws KeyNotFoundException.
        /// </summary>
        public static void set_cur_module_path(string moduleKey, int cur, string path)
        {
            List<string> arr;
            if (ModulePathPair.TryGetValue(moduleKey, out arr))
            {
                // Entries from cur to the end are cleared first, so deeper levels never outlive a
                // change to a shallower one. A negative cur throws on the first write.
                for (int i = cur; i < arr.Count; i++)
                {
                    arr[i] = string.Empty;
                }
                // Level 0 with no path follows the current page. That slot holds a key until
                // SendPathAction has run and a display name afterwards.
                if (cur == 0 && string.IsNullOrEmpty(path))
                {
                    arr[0] = cur_page_path[0];
                    return;
                }
                else if (cur == 0)
                {
                    // Level 0 with a named page stores the display name, so this entry matches the
                    // display names that SendPathAction puts in cur_page_path.
                    arr[0] = PathNodes[path].DisplayName;
                    return;
                }

                // Only a slot that already exists is replaced; a cur at or beyond Count leaves the
                // list unchanged.
                if (arr.Count > cur)
                    arr[cur] = path;
            }
            else
            {
                // The first call for a module creates a one-entry list. The value is appended as
                // entry 0 whatever cur is.
                arr = new List<string>();
                ModulePathPair.Add(moduleKey, arr);

                // Level 0 is resolved the same way as in the existing-module branch: an empty path
                // takes the current page slot, and a named page takes its display name.
                string temp = path;
                if (cur == 0 && string.IsNullOrEmpty(temp))
                {
                    temp = cur_page_path[0];
                }
                else if (cur == 0)
                {
                    temp = PathNodes[path].DisplayName;
                }

                arr.Add(temp);
            }
        }

        public static bool Is_Module_In_Current_Page(string moduleKey, string pageName)
        {
            var cur_page = get_module_path(moduleKey, 0);
            // Entry 0 is compared with the Name and the DisplayName of the page entry. pageName
            // must be a key of PathNodes, or this throws. An unknown module yields an empty
            // string, which never matches a non-empty Name or DisplayName.
            return cur_page.Equals(PathNodes[pageName].Name) || cur_page.Equals(PathNodes[pageName].DisplayName);
        }

        /// <summary>
        /// Returns the module's entry at cur, or an empty string when the module is unknown or cur
        /// is past the list. Callers can therefore use the result without a null check.
        /// </summary>
        public static string get_module_path(string moduleKey, int cur)
        {
            List<string> arr;
            if (ModulePathPair.TryGetValue(moduleKey, out arr))
            {
                if (arr.Count > cur)
                    return arr[cur];
                else
                    return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <returns></returns>
        internal static long GetOpTime(bool is_lazy)
        {
            // The non-lazy branch uses the server time held by DataCenter, converted to a Unix
            // timestamp by the helper. The lazy branch avoids that source and uses the local
            // clock.
            if (is_lazy == false)
            {
                return WeldalioHelper.DateTimeToUnixTimeStamp(DataCenter.Current.ServerTimeV2);
            }
            else
            {
                // TimeZone.ToLocalTime treats this unspecified 1970-01-01 value as UTC and shifts
                // it into local time, giving the Unix epoch on the same local clock that
                // DateTime.Now uses. In UTC+8 it becomes 1970-01-01 08:00.
                DateTime epoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                // Subtracting the two local tick counts cancels the zone offset, and integer
                // division by TicksPerSecond drops the fraction, so the result is whole Unix
                // seconds.
                return (DateTime.Now.Ticks - epoch.Ticks) / TimeSpan.TicksPerSecond;
            }
        }

        /// <summary>
        /// Maps chart indicator keys to the labels used for them. Keys that are already readable
        /// map to themselves, for example "MACD" to "MACD".
        /// </summary>
        public static Dictionary<string, string> Index_Name_Value = new Dictionary<string, string>()
        {
            { "WR", "WR" },
            { "volume", "成交量" },
            { "amount", "成交额" },
            { "zhuli", "主力" },
            { "position", "持仓量" },
            { "BBI", "牛熊线" },
            { "9zhuan", "神奇九转" },
            { "DKX", "多空线" },
            { "MA", "MA" },
            { "BOLL", "BOLL" },
            { "EXPMA", "EXPMA" },
            { "ENE", "ENE" },
            { "OBV", "OBV" },
            { "MACD", "MACD" },
            { "KDJ", "KDJ" },
            { "RSI", "RSI" },
            { "BIAS", "BIAS" },
            { "VR", "VR" },
            { "ASI", "ASI" },
            { "CCI", "CCI" },
            { "DMI", "DMI" },
            { "ZDJS", "涨跌家数" },
        };

        private static string theme_type = string.Empty;

        public static void SetThemeType(string theme)
        {
            theme_type = theme;
        }

        internal static string GetThemeType()
        {
            //皮肤主题
            return ResourcesManager.Current.ThemeName;
        }

        internal static string GetUserId()
        {
            // Both the token and its Info are checked, so a missing login gives an empty user id
            // instead of a NullReferenceException.
            if (NewProtocol.CurrentToken != null && NewProtocol.CurrentToken.Info != null)
            {
                return NewProtocol.CurrentToken.Info.UserID;
            }
            return string.Empty;
        }

        internal static string GetQsId()
        {
            return Qsid.Current;
        }

        internal static string GetSecurityCode()
        {
            // Reads current_security at call time, so it reports whatever security was last
            // assigned, starting from Security.BadSecurity.
            return current_security.Code.ToString();
        }

        internal static string GetSecurityMarket()
        {
            return current_security.Market.ToString();
        }

        /// <summary>
        /// Turns a PathNodes key into its display name and returns any other string unchanged.
        /// Applying it to a value that is not a key, such as a display name, therefore gives that
        /// value back.
        /// </summary>
        internal static string PageToDisplay(string page)
        {
            string display = page;
            // Dictionary.TryGetValue throws ArgumentNullException on a null key, so callers must
            // not pass null; IsCurrent checks for null before calling.
            if (PathNodes.TryGetValue(page, out Info info))
            {
                display = info.DisplayName;
            }

            return display;
        }

        /// <summary>
        /// Starts as Security.BadSecurity, and the security code and market delegates read it
        /// whenever BratenorData calls them.
        /// </summary>
        public static Security current_security = Security.BadSecurity;

        /// <summary>
        /// Records a tab switch as level 1 of the current path, which also clears levels 2 and 3,
        /// and sends the path unless isPush is false.
        /// </summary>
        public static void BRATENORSendNavigation(object tabItem, bool isPush = true)
        {
            // Anything other than a TabItem is ignored without changing the path.
            TabItem tb = tabItem as TabItem;
            if (tb == null)
            {
                return;
            }
            try
            {
                // The tab's Tag must be an Info. Otherwise tag is null, the DisplayName read
                // throws before SetCurPath runs, and the catch below discards the exception, so
                // the path stays unchanged.
                Info tag = tb.Tag as Info;
                SetCurPath(1, tag.DisplayName, isPush);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Sends the current path as a show event. Level 0 is rewritten in place to its display
        /// name first, so after a push IsCurrent and set_cur_module_path see the display name in
        /// that slot.
        /// </summary>
        internal static void SendPathAction()
        {
            // The rewrite stays in cur_page_path. A second push sees a display name, which
            // PageToDisplay returns unchanged.
            cur_page_path[0] = PageToDisplay(cur_page_path[0]);
            // Empty slots are dropped, so {"PageName","TabX","",""} is sent as the two-element
            // list ["PageName","TabX"].
            var rst = new List<string>(cur_page_path.Where(it => !string.IsNullOrEmpty(it)));
            Weldalio.Bratenor.WeldalioBratenor.Current.SendShow(false, false, rst);
            // Logged as a non-action, so the joined path keeps all its underscores.
            RecordBratenorLog(false, rst);
        }

        /// <summary>
        /// Sends an action whose first element is the module's level-0 entry instead of the current
        /// page.
        /// </summary>
        public static void SendActionByModulePath(int id, string moduleKey, Weldalio.Bratenor.BratenorKeyInput keyInput
            , Weldalio.Bratenor.BratenorMouseInput mouseInput, params string[] action_name)
        {
            // An empty or null module key sends and logs nothing.
            if (string.IsNullOrEmpty(moduleKey))
                return;
            // An unknown module gives an empty string here, and it is still inserted as the first
            // element.
            string pagePath = get_module_path(moduleKey, 0);
            // Empty action names are removed before the page is prepended. ("A","","B") gives
            // ["A","B"] and then [page,"A","B"].
            var action = new List<string>(action_name.Where(it => !string.IsNullOrEmpty(it)));
            action.Insert(0, pagePath);
            // No key-value map is passed here; only SendActionAnywhere forwards one for actions.
            Weldalio.Bratenor.WeldalioBratenor.Current.SendAction(keyInput, mouseInput, null, false, false, action);
            // Logged as an action, so the last underscore of the joined string becomes a dot.
            RecordBratenorLog(true, action);
        }

        /// <summary>
        /// The first element is the current page's level 0 turned into a display name. Unlike
        /// SendPathAction, this leaves cur_page_path unchanged.
        /// </summary>
        public static void SendActionInPage(int id, Weldalio.Bratenor.BratenorBurying burying_type, params string[] action_name)
        {
            var action = new List<string>(action_name.Where(it => !string.IsNullOrEmpty(it)));
            string pagePath = PageToDisplay(cur_page_path[0]);
            action.Insert(0, pagePath);
            // Only status, show and dis are handled. BratenorBurying.action, or any other value,
            // sends and logs nothing; the key and mouse overload below sends actions.
            switch (burying_type)
            {
                case Weldalio.Bratenor.BratenorBurying.status:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendStatus(true, Weldalio.Bratenor.BratenorBurying.status, action);
                    RecordBratenorLog(false, action);
                    break;
                case Weldalio.Bratenor.BratenorBurying.show:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendShow(false, false, action);
                    RecordBratenorLog(false, action);
                    break;
                case Weldalio.Bratenor.BratenorBurying.dis:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendDisplay(false, false, action);
                    RecordBratenorLog(false, action);
                    break;
            }
        }

        /// <summary>
        /// The key and mouse overload always sends an action event with no key-value map, prefixed
        /// with the current page's display name.
        /// </summary>
        public static void SendActionInPage(int id, Weldalio.Bratenor.BratenorKeyInput keyInput
            , Weldalio.Bratenor.BratenorMouseInput mouseInput, params string[] action_name)
        {
            var action = new List<string>(action_name.Where(it => !string.IsNullOrEmpty(it)));
            string pagePath = PageToDisplay(cur_page_path[0]);
            action.Insert(0, pagePath);
            Weldalio.Bratenor.WeldalioBratenor.Current.SendAction(keyInput, mouseInput, null, false, false, action);
            RecordBratenorLog(true, action);
        }

        /// <summary>
        /// Sends to a page given by the caller instead of the current path. A PathNodes key is
        /// turned into its display name and any other string is used as given.
        /// </summary>
        public static void SendActionAnywhere(int id, string page, Weldalio.Bratenor.BratenorKeyInput keyInput
            , Weldalio.Bratenor.BratenorMouseInput mouseInput, Weldalio.Bratenor.BratenorBurying burying_type, Dictionary<string, string> keyValue, params string[] action_name)
        {
            // Empty action names are dropped before the page label is put at position 0.
            var action = new List<string>(action_name.Where(it => !string.IsNullOrEmpty(it)));
            page = PageToDisplay(page);
            action.Insert(0, page);
            // keyValue reaches only the action branch; the other three branches ignore it. A value
            // not listed here sends and logs nothing.
            switch (burying_type)
            {
                case Weldalio.Bratenor.BratenorBurying.action:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendAction(keyInput, mouseInput, keyValue, false, false, action);
                    RecordBratenorLog(true, action);
                    break;
                case Weldalio.Bratenor.BratenorBurying.status:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendStatus(true, Weldalio.Bratenor.BratenorBurying.status, action);
                    RecordBratenorLog(false, action);
                    break;
                case Weldalio.Bratenor.BratenorBurying.show:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendShow(false, false, action);
                    RecordBratenorLog(false, action);
                    break;
                case Weldalio.Bratenor.BratenorBurying.dis:
                    Weldalio.Bratenor.WeldalioBratenor.Current.SendDisplay(false, false, action);
                    RecordBratenorLog(false, action);
                    break;
            }
        }

        /// <summary>
        /// Holds the marks sent by SendActionOnce in the last five minutes. A mark is removed by
        /// its own timer.
        /// </summary>
        internal static List<string> ShieldingMarkList = new List<string>();

        /// <summary>
        /// 数据 相同的 mark 只发一次
        /// </summary>
        public static void SendActionOnce(int id, string mark, string page, Weldalio.Bratenor.BratenorKeyInput bratenorKey
            , Weldalio.Bratenor.BratenorMouseInput bratenorMouse, Weldalio.Bratenor.BratenorBurying burying_type, params string[] action_name)
        {
            // A mark already in the list suppresses the whole call, even with a different page or
            // different action names.
            if (ShieldingMarkList.Contains(mark))
                return;

            // Sent through SendActionAnywhere with no key-value map. If this throws, the mark is
            // never added, so a later call can try again.
            SendActionAnywhere(id, page, bratenorKey, bratenorMouse, burying_type, null, action_name);

            // The mark is added after sending, so the suppression window starts only after a send
            // has gone through.
            ShieldingMarkList.Add(mark);

            // 5 * 60 * 1000 = 300000 ms, five minutes. AutoReset false makes the timer fire once.
            var timer = new System.Timers.Timer()
            {
                Interval = 5 * 60 * 1000,
                AutoReset = false
            };
            // When the timer fires, the handler removes the mark so it can be sent again, then
            // disposes the timer it captured. Elapsed runs on a thread-pool thread, not the
            // caller's thread.
            timer.Elapsed += (_, __) =>
            {
                ShieldingMarkList.Remove(mark);
                timer.Dispose();
            };
            timer.Start();
        }

        public static bool FlashNewsOpen = false;

        static List<string> format_strings = new List<string> { "上", "左", "右", "下" };

        /// <summary>
        /// Joins the path elements with underscores and writes them through EncryptLog. For
        /// actions, the last separator becomes a dot, marking the final element as the action.
        /// </summary>
        private static void RecordBratenorLog(bool isAction, List<string> paths)
        {
            // A null or empty list writes nothing.
            if (paths == null || paths.Count == 0)
                return;

            string str = string.Join("_", paths);

            if (isAction)
            {
                // Example: ["Page","Btn","Click"] joins to "Page_Btn_Click" and becomes
                // "Page_Btn.Click".
                int lastIndex = str.LastIndexOf('_');
                // The check is greater than 0, so an underscore at position 0 is left as is. An
                // empty module page with "Click" gives "_Click", which is logged unchanged. A
                // string with no underscore gives -1 and is also left unchanged.
                if (lastIndex > 0)
                {
                    str = str.Remove(lastIndex, 1);
                    str = str.Insert(lastIndex, ".");
                }
            }
            EncryptLog.LogBratenor(str);
        }

        /// <summary>
        /// 获取CBAS快照数据
        /// </summary>
        public static List<Weldalio.Bratenor.BratenorModel> CachedData = new List<Weldalio.Bratenor.BratenorModel>();

        public static string table_Item_Location;
    }
}
