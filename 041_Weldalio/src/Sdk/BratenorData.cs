/*
 * Holds the static state and lookup tables behind the event records: navigation tables that map
 * page keys to display names, the current four-level page path, a first-level page per module,
 * per-module input lists, and a bounded stack of recent models. The static constructor runs after
 * every field initializer and puts the default page at level 0 of the path. It also fills the
 * version and mark strings. Status getters are iterator methods listed in two GlobalStatus tables,
 * and their bodies read settings only when a consumer enumerates them. ConvertToStatic writes one
 * model into the shared BratenorFields values, and Get_Data joins a given field list, sorted by
 * UUID, into one tab-separated line, so a conversion must come before each read.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Bratenor;
using Weldalio.Measurablity;
using Weldalio.MarketData;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.LayoutManager;
using System.Xml.Linq;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Cbas数据类
    /// </summary>
    public static class BratenorData
    {
        /// <summary>
        /// 一级导航菜单
        /// </summary>
        public static readonly Dictionary<string, Info> FirstNavigationPathNodes = new Dictionary<string, Info>
        {

            { PageNames.GlobalPage , new Info { IsEndNodePage = false, DisplayName = "全局", Name=PageNames.GlobalPage }},
            { PageNames.FavouritesPage ,new Info { IsEndNodePage = false, DisplayName = "自选", Name=PageNames.FavouritesPage }},
            { PageNames.QuotationPage ,new Info {IsEndNodePage = true, DisplayName = "个股", Name=PageNames.QuotationPage, }},
            { PageNames.ChineseMarketPage ,new Info {IsEndNodePage = false, DisplayName = "沪深", Name=PageNames.ChineseMarketPage, }},
            { PageNames.HkPage ,new Info {IsEndNodePage = false, DisplayName = "港股", Name=PageNames.HkPage, }},
            { PageNames.UsaPage ,new Info {IsEndNodePage = false, DisplayName = "美股", Name=PageNames.UsaPage, }},
            { PageNames.UkPage ,new Info {IsEndNodePage = false, DisplayName = "英股", Name=PageNames.UkPage, }},
            { PageNames.GlobalMarketPage , new Info { IsEndNodePage = false, DisplayName = "环球", Name=PageNames.GlobalMarketPage, }},
            { PageNames.NewThreeBoardPage , new Info { IsEndNodePage = false, DisplayName = "新三板", Name=PageNames.NewThreeBoardPage, }},
            { PageNames.FuturesPage , new Info { IsEndNodePage = false, DisplayName = "期货", Name=PageNames.FuturesPage, }},
            { PageNames.ShangHaiGoldPage , new Info { IsEndNodePage = false, DisplayName = "现货", Name=PageNames.ShangHaiGoldPage, }},
            { PageNames.BondsPage , new Info { IsEndNodePage = false, DisplayName = "债券", Name=PageNames.BondsPage, }},
            { PageNames.ForeignExchangePage , new Info { IsEndNodePage = false, DisplayName = "外汇", Name=PageNames.ForeignExchangePage, }},
            { PageNames.IwencaiPage , new Info { IsEndNodePage = false, DisplayName = "选股", Name=PageNames.IwencaiPage,  }},
            { PageNames.DiscoveryPage , new Info { IsEndNodePage = true, DisplayName = "发现", Name=PageNames.DiscoveryPage }},
            { PageNames.InfoPage , new Info { IsEndNodePage = false, DisplayName = "资讯", Name=PageNames.InfoPage }},
            { PageNames.TradePage , new Info { IsEndNodePage = true, DisplayName = "交易", Name=PageNames.TradePage }},
            { PageNames.MultiStockPage , new Info { IsEndNodePage = false, DisplayName = "多股同列", Name=PageNames.MultiStockPage }},
            { PageNames.SuperTradePage , new Info { IsEndNodePage = false, DisplayName = "超级盘口", Name=PageNames.SuperTradePage }},
            { PageNames.OptionPage , new Info { IsEndNodePage = true, DisplayName = "期权", Name=PageNames.OptionPage }},
            { PageNames.OuterDisePage , new Info { DisplayName = "外盘", Name=PageNames.OuterDisePage }},
            { PageNames.FinancingPage , new Info { IsEndNodePage = true, DisplayName = "理财", Name=PageNames.FinancingPage }},
        };

        /// <summary>
        /// 二级及三级菜单
        /// </summary>
        public static readonly Dictionary<string, Info> SecondAndThirdNavigationPathNodes = new Dictionary<string, Info>
        {
            {"Product.Favorite", new Info{ IsEndNodePage=true, DisplayName = "自选股", Name="Product.Favorite" } },
            {"Product.FavoriteBlock", new Info{ IsEndNodePage=true, DisplayName = "自选板块", Name="Product.FavoriteBlock" } },
            {"Product.MyMainPage", new Info{ IsEndNodePage=true, DisplayName = "无敌首页", Name="Product.MyMainPage" } },
            {"Product.StrageItem", new Info{ IsEndNodePage=true, DisplayName = "策略板块", Name="Product.StrageItem" } },
            {"Product.InterlligentGroupingItem", new Info{ IsEndNodePage=true, DisplayName = "智能分组", Name="Product.InterlligentGroupingItem" } },
            {"Product.BlockSameColItem", new Info{ IsEndNodePage=true, DisplayName = "板块同列", Name="Product.BlockSameColItem" } },
            {"Product.Recent", new Info{ IsEndNodePage=true, DisplayName = "最近浏览",  Name="Product.Recent" } },
            { "Product.HsIndex", new Info{ IsEndNodePage=true, DisplayName = "沪深指数", Name="Product.HsIndex", } },
            {"Product.MarketView", new Info{ IsEndNodePage=true, DisplayName = "沪深全景", Name="Product.MarketView" } },
            {"Product.HsA", new Info {IsEndNodePage = true, DisplayName = "沪深A股", Name="Product.HsA" } },
            {"Product.HSJ", new Info{ IsEndNodePage=true, DisplayName = "全部A股", Name="Product.HSJ" } },
            {"Product.HotBlock" , new Info{ IsEndNodePage=false, DisplayName = "沪深板块", Name="Product.HotBlock" } },
            {"Product.NewShare" , new Info{ IsEndNodePage=true, DisplayName = "沪深新股",Name="Product.NewShare" } },
            {"Product.SsHk" , new Info{ IsEndNodePage=false, DisplayName = "沪深港通", Name="Product.SsHk" } },
            {"Product.HKStock" , new Info{ IsEndNodePage=false, DisplayName = "港股",  Name="Product.HKStock" } },
            {HongKongSecondAndThirdPageKeys.WoLunNiuXiong , new Info{ IsEndNodePage=false, DisplayName = "窝轮牛熊",  Name=HongKongSecondAndThirdPageKeys.WoLunNiuXiong } },
            {HongKongSecondAndThirdPageKeys.WoLunNiuXiongShaiXuan , new Info{ IsEndNodePage=true, DisplayName = "窝轮牛熊筛选",  Name=HongKongSecondAndThirdPageKeys.WoLunNiuXiongShaiXuan } },
            {HongKongSecondAndThirdPageKeys.LunZhengDaShiFenXi , new Info{ IsEndNodePage= true, DisplayName = "轮证大市分析",  Name=HongKongSecondAndThirdPageKeys.LunZhengDaShiFenXi } },
            {HongKongSecondAndThirdPageKeys.NiuXiongJieHuoFenBu , new Info{ IsEndNodePage= true, DisplayName = "牛熊街货分布",  Name=HongKongSecondAndThirdPageKeys.NiuXiongJieHuoFenBu } },
            {HongKongSecondAndThirdPageKeys.HongKongETF , new Info{ IsEndNodePage=true, DisplayName = "港ETF", Name=HongKongSecondAndThirdPageKeys.HongKongETF } },
            {HongKongSecondAndThirdPageKeys.HongKongBlocks , new Info{ IsEndNodePage=false, DisplayName = "港股板块", Name=HongKongSecondAndThirdPageKeys.HongKongBlocks } },
            {HongKongSecondAndThirdPageKeys.JalsavanIndex , new Info{ IsEndNodePage=true, DisplayName = "港股同花顺指数", Name = HongKongSecondAndThirdPageKeys.JalsavanIndex} },
            {HongKongSecondAndThirdPageKeys.HYIndex , new Info{ IsEndNodePage=true, DisplayName = "港股行业指数", Name = HongKongSecondAndThirdPageKeys.HYIndex} },
            {HongKongSecondAndThirdPageKeys.GNIndex , new Info{ IsEndNodePage=true, DisplayName = "港股概念指数", Name = HongKongSecondAndThirdPageKeys.GNIndex} },
            {HongKongSecondAndThirdPageKeys.TSIndex , new Info{ IsEndNodePage=true, DisplayName = "港股特色指数", Name = HongKongSecondAndThirdPageKeys.TSIndex} },

            {"Product.KCB" , new Info{ IsEndNodePage=true, DisplayName = "科创板", Name="Product.KCB" } },
            {"Product.CDR" , new Info{ IsEndNodePage=false, DisplayName = "CDR", Name="Product.CDR" } },
            {"Product.StockIndexFuture" , new Info{ IsEndNodePage=true, DisplayName = "股指期货", Name="Product.StockIndexFuture" } },
            {"Product.HsB" , new Info{ IsEndNodePage=true, DisplayName = "沪深B股", Name="Product.HsB" } },
            {"Product.KCB_Home" , new Info{ IsEndNodePage=true, DisplayName = "综合页", Name="Product.KCB_Home" } },
            {"Product.KCB_Stock" , new Info{ IsEndNodePage=true, DisplayName = "股票", Name="Product.KCB_Stock" } },
            {"Product.KCB_CDR_Stock" , new Info{ IsEndNodePage=true, DisplayName = "科创板CDR", Name="Product.KCB_CDR_Stock" } },
            {"Product.CapitalFlow" , new Info{ IsEndNodePage=false, DisplayName = "资金流向", Name="Product.CapitalFlow" } },
            {"Product.MultipleContract" , new Info{ IsEndNodePage=true, DisplayName = "多品种同列", Name="Product.MultipleContract" } },
            {"Product.Bottom.VolumeStatistic" , new Info{ IsEndNodePage=true, DisplayName = "价量",Name="Product.Buttom.VolumeStatistic" } },
            {"Product.Left.HGSJ" , new Info{ IsEndNodePage=true, DisplayName = "宏观数据", Name="Product.Left.HGSJ" } },
            {"Product.Left.GGSD" , new Info{ IsEndNodePage=true, DisplayName = "公告速递", Name="Product.Left.GGSD" } },
            {"Product.Left.YBZX" , new Info{ IsEndNodePage=true, DisplayName = "研报中心", Name="Product.Left.YBZX" } },
            {"Product.Left.DZJY" , new Info{ IsEndNodePage=true, DisplayName = "大宗交易",Name="Product.Left.DZJY" } },
            {"Product.Left.SJZX" , new Info{ IsEndNodePage=true, DisplayName = "数据中心", Name="Product.Left.SJZX" } },
            {"Product.SelectStock" , new Info{ IsEndNodePage=true, DisplayName = "选股", Name="Product.SelectStock" } },
            {"Product.SJQD" , new Info{ IsEndNodePage=true, DisplayName = "事件驱动", Name="Product.SJQD" } },
            {"Product.WZMM" , new Info{ IsEndNodePage=true, DisplayName = "外资买卖", Name="Product.WZMM" } },
            {"Product.DZJY" , new Info{ IsEndNodePage=true, DisplayName = "大宗交易", Name="Product.DZJY" } },
            {"Product.GGZJL" , new Info{ IsEndNodePage=true, DisplayName = "个股资金流", Name="Product.GGZJL" } },
            {"Product.YJYG" , new Info{ IsEndNodePage=true, DisplayName = "业绩预告", Name="Product.YJYG" } },
            {"Product.JJG" , new Info{ IsEndNodePage=true, DisplayName = "解禁股", Name="Product.JJG" } },
            {"Product.RDDP" , new Info{ IsEndNodePage=true, DisplayName = "热点盯盘", Name="Product.RDDP" } },
            {"Product.CPJG" , new Info{ IsEndNodePage=true, DisplayName = "产品价格", Name="Product.CPJG" } },
            {"Product.RZRQ" , new Info{ IsEndNodePage=true, DisplayName = "融资融券", Name="Product.RZRQ" } },
            {"Product.GZS" , new Info{ IsEndNodePage=true, DisplayName = "高转送", Name="Product.GZS" } },
            {"Product.Left.LHB" , new Info{ IsEndNodePage=true, DisplayName = "龙虎榜", Name="Product.Left.LHB" } },
            {"Product.Left.IWG" , new Info{ IsEndNodePage=true, DisplayName = "i问股", Name="Product.Left.IWG" } },
            {"Product.Left.ZJGZ" , new Info{ IsEndNodePage=true, DisplayName = "资金跟踪", Name="Product.Left.ZJGZ" } },
            {"Product.Left.CJRL" , new Info{ IsEndNodePage=true, DisplayName = "财经日历", Name="Product.Left.CJRL" } },
            {"Product.AllUsa" , new Info{ IsEndNodePage=true, DisplayName = "全部美股", Name="Product.AllUsa" } },
            {"Common.UsaBPCFG" , new Info{ IsEndNodePage=true, DisplayName = "标普成份股", Name="Common.UsaBPCFG" } },
            {"Common.UsaDZCFG" , new Info{ IsEndNodePage=true, DisplayName = "道指成份股", Name="Common.UsaDZCFG" } },
            {"Common.UsaNZCFG" , new Info{ IsEndNodePage=true, DisplayName = "纳指成份股", Name="Common.UsaNZCFG" } },
            {"Product.WellKnownUsa" , new Info{ IsEndNodePage=true, DisplayName = "知名美股", Name="Product.WellKnownUsa" } },
            {"Common.UsaZGG" , new Info{ IsEndNodePage=true, DisplayName = "中概股", Name="Common.UsaZGG" } },
            {"Product.BiddingAll" , new Info{ IsEndNodePage=true, DisplayName = "全部", Name="Product.BiddingAll",  } },
            {"Product.BiddingBaseLayer" , new Info{ IsEndNodePage=true, DisplayName = "集合竞价转让-基础层",  Name="Product.BiddingBaseLayer",} },
            {"Product.BiddingNewLayer" , new Info{ IsEndNodePage=true, DisplayName = "集合竞价转让-创新层", Name="Product.BiddingNewLayer",  } },
            {"Product.MarketMakingLayerAll" , new Info{ IsEndNodePage=true, DisplayName = "全部", Name="Product.MarketMakingLayerAll",  } },
            {"Product.MarketMakingLayerBase" , new Info{ IsEndNodePage=true, DisplayName = "做市转让-基础层", Name="Product.MarketMakingLayerBase",  } },
            {"Product.MarketMakingLayerNew" , new Info{ IsEndNodePage=true, DisplayName = "做市转让-创新层",  Name="Product.MarketMakingLayerNew", } },
            {"Product.TreasuryBondFutrues" , new Info{ IsEndNodePage=true, DisplayName = "国债期货", Name="Product.TreasuryBondFutrues" } },
            {"Product.ShangFutures" , new Info{ IsEndNodePage=false, DisplayName = "上期所", Name="Product.ShangFutures",} },
            {"Product.DaShangFutures" , new Info{ IsEndNodePage=false, DisplayName = "大商所", Name="Product.DaShangFutures",} },
            {"Product.ZhengShangFutures" , new Info{ IsEndNodePage=false, DisplayName = "郑商所", Name="Product.ZhengShangFutures",} },
            {"Product.NightPlate" , new Info{ IsEndNodePage=true, DisplayName = "上期夜盘", Name="Product.NightPlate", } },
            {"Product.DaShangNight" , new Info{ IsEndNodePage=true, DisplayName = "大商夜盘", Name="Product.DaShangNight",} },
            {"Product.ZhengShangNight" , new Info{ IsEndNodePage=true, DisplayName = "郑商夜盘", Name="Product.ZhengShangNight",} },
            {"Product.ForeignDiskFuture" , new Info{ IsEndNodePage=true, DisplayName = "外盘期货连续", Name="Product.ForeignDiskFuture" } },
            {"Product.ShanghaiEngery" , new Info{ IsEndNodePage=false, DisplayName = "上能源", Name="Product.ShanghaiEngery" } },
            {"Product.GuangZhouFutures" , new Info{ IsEndNodePage=false, DisplayName = "广期所", Name="Product.GuangZhouFutures" } },
            {"Product.CME" , new Info{ IsEndNodePage=true, DisplayName = "芝加哥CME", Name="Product.CME", } },
            {"Product.NYMEX" , new Info{ IsEndNodePage=true, DisplayName = "纽约NYMEX", Name="Product.NYMEX", } },
            {"Product.COMEX" , new Info{ IsEndNodePage=true, DisplayName = "纽约COMEX", Name="Product.COMEX",} },
            {"Product.CBOT" , new Info{ IsEndNodePage=true, DisplayName = "芝加哥CBOT", Name="Product.CBOT",} },
            {"Product.LondonICE" , new Info{ IsEndNodePage=true, DisplayName = "纽约ICE", Name="Product.LondonICE", } },
            {"Product.NewYorkICE" , new Info{ IsEndNodePage=true, DisplayName = "伦敦ICE", Name="Product.NewYorkICE",  } },
            {"Product.LME" , new Info{ IsEndNodePage=true, DisplayName = "伦敦LME", Name="Product.LME", } },
            {"Product.SGX" , new Info{ IsEndNodePage=true, DisplayName = "新加坡SGX", Name="Product.SGX", } },
            {"Product.BMD" , new Info{ IsEndNodePage=true, DisplayName = "马来西亚BMD", Name="Product.BMD", } },
            {"Product.HongKongFutures", new Info{IsEndNodePage = false, DisplayName="香港HKEX", Name="Product.HongKongFutures", } },
            {"Product.HongKongFutures.Index", new Info{IsEndNodePage = true, DisplayName="指数期货", Name="Product.HongKongFutures.Index",} },
            {"Product.HongKongFutures.Stock", new Info{IsEndNodePage = true, DisplayName="股票期货", Name="Product.HongKongFutures.Stock",} },
            {"Product.HongKongFutures.InterestRate", new Info{IsEndNodePage = true, DisplayName="利率期货", Name="Product.HongKongFutures.InterestRate",} },
            {"Product.HongKongFutures.OtherMarket", new Info{IsEndNodePage = true, DisplayName="其他期货", Name="Product.HongKongFutures.OtherMarket",} },
            {"Product.HongKongFutures.Commodity", new Info{IsEndNodePage = true, DisplayName="商品期货", Name="Product.HongKongFutures.Commodity",} },
            {"Product.HongKongFutures.Exchange", new Info{IsEndNodePage = true, DisplayName="汇率期货", Name="Product.HongKongFutures.Exchange",} },
            {"Product.ShanghaiStockExchange" , new Info{ IsEndNodePage=true, DisplayName = "沪股通", Name="Product.ShanghaiStockExchange", } },
            {"Product.ShenStockExchange" , new Info{ IsEndNodePage=true, DisplayName = "深股通", Name="Product.ShenStockExchange", } },
            {"Product.HkExchangeShanghai" , new Info{ IsEndNodePage=true, DisplayName = "港股通-沪市", Name="Product.HkExchangeShanghai", } },
            {"Product.HkExchangeShen" , new Info{ IsEndNodePage=true, DisplayName = "港股通-深市", Name="Product.HkExchangeShen", } },
            {"Product.LGTETF" , new Info{ IsEndNodePage=true, DisplayName = "陆股通ETF", Name="Product.LGTETF", } },
            {"Product.LGTXTJJ" , new Info{ IsEndNodePage=true, DisplayName = "港股通信托基金", Name="Product.LGTXTJJ", } },
            {"Product.HGTXTJJ" , new Info{ IsEndNodePage=true, DisplayName = "沪港通信托基金", Name="Product.HGTXTJJ", } },
            {"Product.SGTXTJJ" , new Info{ IsEndNodePage=true, DisplayName = "深港通信托基金", Name="Product.SGTXTJJ", } },
            {"Product.HGTTransVolTop10" , new Info{ IsEndNodePage=true, DisplayName = "沪股通十大成交股", Name="Product.HGTTransVolTop10",  } },
            {"Product.SGTTransVolTop10" , new Info{ IsEndNodePage=true, DisplayName = "深股通十大成交股", Name="Product.SGTTransVolTop10", } },
            {"Product.shxlIndex" , new Info{ IsEndNodePage=true, DisplayName = "上证系列指数", Name="Product.shxlIndex",} },
            {"Product.zzxlIndex" , new Info{ IsEndNodePage=true, DisplayName = "中证系列指数", Name="Product.zzxlIndex", } },
            {"Product.szxlIndex" , new Info{ IsEndNodePage=true, DisplayName = "深证系列指数", Name="Product.szxlIndex", } },
            {"Product.bjxlIndex" , new Info{ IsEndNodePage=true, DisplayName = "北证系列指数", Name="Product.bjxlIndex", } },
            {"Product.JalsavanFund" , new Info{ IsEndNodePage=false, DisplayName = "同花顺基金", Name="Product.JalsavanFund", } },
            {"Product.HA" , new Info{ IsEndNodePage=true, DisplayName = "沪市A股", Name="Product.HA", } },
            {"Product.SA" , new Info{ IsEndNodePage=true, DisplayName = "深市A股", Name="Product.SA", } },
            {"Product.BA" , new Info{ IsEndNodePage=true, DisplayName = "北京A股", Name="Product.BA", } },
            {"Product.SME" , new Info{ IsEndNodePage=true, DisplayName = "中小板", Name="Product.SME", } },
            {"Product.StartUp" , new Info{ IsEndNodePage=true, DisplayName = "创业板", Name="Product.StartUp", } },
            {"Product.Risk" , new Info{ IsEndNodePage=true, DisplayName = "风险警示", Name="Product.Risk", } },
            {"Product.Delisting" , new Info{ IsEndNodePage=true, DisplayName = "退市整理", Name="Product.Delisting", } },
            {"Product.OtcFund" , new Info{ IsEndNodePage=false, DisplayName = "场外基金", Name="Product.OtcFund", } },
            {"Product.Security_Otc_Fund" , new Info{ IsEndNodePage=true, DisplayName = "股票型开放式基金", Name="Product.Security_Otc_Fund", } },
            {"Product.Bond_Otc_Fund" , new Info{ IsEndNodePage=true, DisplayName = "债券型开放式基金", Name="Product.Bond_Otc_Fund", } },
            {"Product.Currency_Otc_Fund" , new Info{ IsEndNodePage=true, DisplayName = "货币型开放式基金", Name="Product.Currency_Otc_Fund", } },
            {"Product.JalsavanIndex" , new Info{ IsEndNodePage=true, DisplayName = "同花顺指数", Name="Product.JalsavanIndex", } },
            {"Product.IndustryIndex", new Info{IsEndNodePage = true, DisplayName="行业指数", Name="Product.IndustryIndex" } },
            {"Product.Concept", new Info{IsEndNodePage = true, DisplayName="概念指数", Name="Product.Concept" } },
            {"Product.WindDirection", new Info{IsEndNodePage = true, DisplayName="大盘风向", Name="Product.WindDirection" } },
            {"Product.Region", new Info{IsEndNodePage = true, DisplayName="地域指数", Name="Product.Region" } },
            {"Product.CDR.HS" , new Info{ IsEndNodePage=true, DisplayName = "沪深CDR", Name="Product.CDR.HS", } },
            {"Product.CDR.HLT" , new Info{ IsEndNodePage=true, DisplayName = "沪伦通CDR", Name="Product.CDR.HLT",} },
            {"Product.HB" , new Info{ IsEndNodePage=true, DisplayName = "沪市B股", Name="Product.HB", } },
            {"Product.SB" , new Info{ IsEndNodePage=true, DisplayName = "深市B股", Name="Product.SB",} },
            {"Product.HSClosedEndFund" , new Info{ IsEndNodePage=true, DisplayName = "沪深封闭基金", Name="Product.HSClosedEndFund", } },
            {"Product.ShanghaiClosedEndFund" , new Info{ IsEndNodePage=true, DisplayName = "上海封闭基金", Name="Product.ShanghaiClosedEndFund",  } },
            {"Product.SClosedEndFund" , new Info{ IsEndNodePage=true, DisplayName = "深圳封闭基金", Name="Product.SClosedEndFund", } },
            {"Product.ETFFund" , new Info{ IsEndNodePage=true, DisplayName = "ETF基金", Name="Product.ETFFund", } },
            {"Product.LofsBlock" , new Info{ IsEndNodePage=true, DisplayName = "lofs板块", Name="Product.LofsBlock",} },
            {"Product.T0Fund" , new Info{ IsEndNodePage=true, DisplayName = "t+0基金", Name="Product.T0Fund", } },
            {"Product.ClassifcationFund" , new Info{ IsEndNodePage=true, DisplayName = "分级基金", Name="Product.ClassifcationFund", } },
            {"Product.BigPublicOffering" , new Info{ IsEndNodePage=true, DisplayName = "大公募", Name="Product.BigPublicOffering" } },
            {"Product.SmallPublicOffering" , new Info{ IsEndNodePage=true, DisplayName = "小公募", Name="Product.SmallPublicOffering" } },
            {"Product.JigouSmallPublicOffering" , new Info{ IsEndNodePage=true, DisplayName = "机构小公募", Name="Product.JigouSmallPublicOffering" } },
            {"Product.AllHK" , new Info{ IsEndNodePage=true, DisplayName = "全部港股", Name="Product.AllHK", } },
            {"Product.HK_HCG" , new Info{ IsEndNodePage=true, DisplayName = "红筹股", Name="Product.HK_HCG", } },
            {"Product.HK_GQHG" , new Info{ IsEndNodePage=true, DisplayName = "国企H股", Name="Product.HK_GQHG", } },
            {"Product.HK_HZCFG" , new Info{ IsEndNodePage=true, DisplayName = "恒指成分股", Name="Product.HK_HZCFG", } },
            {"Product.HKZB" , new Info{ IsEndNodePage=true, DisplayName = "港股主板", Name="Product.HKZB", } },
            {"Product.HKCYB" , new Info{ IsEndNodePage=true, DisplayName = "港股创业板", Name="Product.HKCYB", } },
            {"Product.HKIndex" , new Info{ IsEndNodePage=false, DisplayName = "港股指数",Name="Product.HKIndex" } },
            {"Product.HKAllIndex", new Info{ IsEndNodePage=true, DisplayName = "所有指数", Name="Product.HKAllIndex" } },
            {"Product.HKXHIndex", new Info{ IsEndNodePage=true, DisplayName = "香港上市指数", Name="Product.HKXHIndex" } },
            {"Product.HKNDIndex", new Info{ IsEndNodePage=true, DisplayName = "内地上市指数", Name="Product.HKNDIndex" } },
            {"Product.HKCrossIndex", new Info{ IsEndNodePage=true, DisplayName = "跨市场指数", Name="Product.HKCrossIndex" } },
            {"Product.HKYSP" , new Info{ IsEndNodePage=true, DisplayName = "香港衍生品", Name="Product.HKYSP" } },
            {"Product.HKNXZ" , new Info{ IsEndNodePage=true, DisplayName = "港股牛熊证", Name="Product.HKNXZ" } },
            {"Product.HKRZG" , new Info{ IsEndNodePage=true, DisplayName = "港股认股证", Name="Product.HKRZG" } },
            {"Product.ChinaHkComparision" , new Info{ IsEndNodePage=true, DisplayName = "中港对比", Name="Product.ChinaHkComparision" } },
            {"Product.HKInfo" , new Info{ IsEndNodePage=true, DisplayName = "港股资讯", Name="Product.HKInfo", } },
            {"Product.UsaHome" , new Info{ IsEndNodePage=true, DisplayName = "美股全景", Name="Product.UsaHome", } },
            {"Product.Usa" , new Info{ IsEndNodePage=false, DisplayName = "美股", Name="Product.Usa", } },
            {UsaSecondAndThirdPageKeys.UsaETF , new Info{ IsEndNodePage=false, DisplayName = "ETF", Name= UsaSecondAndThirdPageKeys.UsaETF } },
            {UsaSecondAndThirdPageKeys.LSZS , new Info{ IsEndNodePage=true, DisplayName = "罗素指数", Name= UsaSecondAndThirdPageKeys.LSZS } },
            {UsaSecondAndThirdPageKeys.KHZS , new Info{ IsEndNodePage=true, DisplayName = "恐慌指数", Name= UsaSecondAndThirdPageKeys.KHZS } },
            {UsaSecondAndThirdPageKeys.BPWB , new Info{ IsEndNodePage=true, DisplayName = "标普500", Name= UsaSecondAndThirdPageKeys.BPWB } },
            {UsaSecondAndThirdPageKeys.NSDK , new Info{ IsEndNodePage=true, DisplayName = "纳斯达克", Name= UsaSecondAndThirdPageKeys.NSDK } },
            {UsaSecondAndThirdPageKeys.DQS , new Info{ IsEndNodePage=true, DisplayName = "道琼斯", Name= UsaSecondAndThirdPageKeys.DQS } },
            {UsaSecondAndThirdPageKeys.GQFDCTZXT , new Info{ IsEndNodePage=true, DisplayName = "股权房地产投资信托", Name= UsaSecondAndThirdPageKeys.GQFDCTZXT } },
            {UsaSecondAndThirdPageKeys.SWKJZY , new Info{ IsEndNodePage=true, DisplayName = "生物、科技制药", Name= UsaSecondAndThirdPageKeys.SWKJZY } },
            {UsaSecondAndThirdPageKeys.RCSHXFP , new Info{ IsEndNodePage=true, DisplayName = "日常生活消费品", Name= UsaSecondAndThirdPageKeys.RCSHXFP } },
            {UsaSecondAndThirdPageKeys.FRCSHXFP , new Info{ IsEndNodePage=true, DisplayName = "非日常生活消费品", Name= UsaSecondAndThirdPageKeys.FRCSHXFP } },
            {UsaSecondAndThirdPageKeys.DXYW , new Info{ IsEndNodePage=true, DisplayName = "电信业务", Name= UsaSecondAndThirdPageKeys.DXYW } },
            {UsaSecondAndThirdPageKeys.SYTRQ , new Info{ IsEndNodePage=true, DisplayName = "石油和天然气", Name= UsaSecondAndThirdPageKeys.SYTRQ } },
            {UsaSecondAndThirdPageKeys.GY , new Info{ IsEndNodePage=true, DisplayName = "工业", Name = UsaSecondAndThirdPageKeys.GY} },
            {UsaSecondAndThirdPageKeys.YLBJ , new Info{ IsEndNodePage=true, DisplayName = "医疗保健", Name = UsaSecondAndThirdPageKeys.YLBJ} },
            {UsaSecondAndThirdPageKeys.YCL , new Info{ IsEndNodePage=true, DisplayName = "原材料", Name = UsaSecondAndThirdPageKeys.YCL} },
            {UsaSecondAndThirdPageKeys.NY , new Info{ IsEndNodePage=true, DisplayName = "能源", Name = UsaSecondAndThirdPageKeys.NY} },
            {UsaSecondAndThirdPageKeys.XXJS , new Info{ IsEndNodePage=true, DisplayName = "信息技术", Name=UsaSecondAndThirdPageKeys.XXJS } },
            {UsaSecondAndThirdPageKeys.JR , new Info{ IsEndNodePage=true, DisplayName = "金融", Name=UsaSecondAndThirdPageKeys.JR } },
            {UsaSecondAndThirdPageKeys.FDC , new Info{ IsEndNodePage=true, DisplayName = "房地产", Name=UsaSecondAndThirdPageKeys.FDC } },
            {UsaSecondAndThirdPageKeys.Global , new Info{ IsEndNodePage=true, DisplayName = "全球", Name=UsaSecondAndThirdPageKeys.Global } },
            {UsaSecondAndThirdPageKeys.XXSC , new Info{ IsEndNodePage=true, DisplayName = "新兴市场", Name=UsaSecondAndThirdPageKeys.XXSC } },
            {UsaSecondAndThirdPageKeys.FDGJ , new Info{ IsEndNodePage=true, DisplayName = "发达国家", Name=UsaSecondAndThirdPageKeys.FDGJ } },
            {UsaSecondAndThirdPageKeys.Other , new Info{ IsEndNodePage=true, DisplayName = "其他", Name=UsaSecondAndThirdPageKeys.Other } },
            {UsaSecondAndThirdPageKeys.DYZ , new Info{ IsEndNodePage=true, DisplayName = "大洋洲", Name=UsaSecondAndThirdPageKeys.DYZ } },
            {UsaSecondAndThirdPageKeys.American , new Info{ IsEndNodePage=true, DisplayName = "美洲", Name=UsaSecondAndThirdPageKeys.American } },
            {UsaSecondAndThirdPageKeys.Europe , new Info{ IsEndNodePage=true, DisplayName = "欧洲", Name=UsaSecondAndThirdPageKeys.Europe } },
            {UsaSecondAndThirdPageKeys.Asina , new Info{ IsEndNodePage=true, DisplayName = "亚洲", Name=UsaSecondAndThirdPageKeys.Asina } },
            {UsaSecondAndThirdPageKeys.England , new Info{ IsEndNodePage=true, DisplayName = "英国", Name=UsaSecondAndThirdPageKeys.England } },
            {UsaSecondAndThirdPageKeys.Germany , new Info{ IsEndNodePage=true, DisplayName = "德国", Name=UsaSecondAndThirdPageKeys.Germany } },
            {UsaSecondAndThirdPageKeys.Japan , new Info{ IsEndNodePage=true, DisplayName = "日本", Name=UsaSecondAndThirdPageKeys.Japan } },
            {UsaSecondAndThirdPageKeys.America , new Info{ IsEndNodePage=true, DisplayName = "美国", Name=UsaSecondAndThirdPageKeys.America } },
            {UsaSecondAndThirdPageKeys.China , new Info{ IsEndNodePage=true, DisplayName = "中国", Name=UsaSecondAndThirdPageKeys.China } },
            {UsaSecondAndThirdPageKeys.WPG , new Info{ IsEndNodePage=true, DisplayName = "微盘股", Name=UsaSecondAndThirdPageKeys.WPG } },
            {UsaSecondAndThirdPageKeys.XPG , new Info{ IsEndNodePage=true, DisplayName = "小盘股", Name=UsaSecondAndThirdPageKeys.XPG } },
            {UsaSecondAndThirdPageKeys.ZPG , new Info{ IsEndNodePage=true, DisplayName = "中盘股", Name=UsaSecondAndThirdPageKeys.ZPG } },
            {UsaSecondAndThirdPageKeys.DPG , new Info{ IsEndNodePage=true, DisplayName = "大盘股", Name=UsaSecondAndThirdPageKeys.DPG } },
            {UsaSecondAndThirdPageKeys.YB , new Info{ IsEndNodePage=true, DisplayName = "英镑", Name=UsaSecondAndThirdPageKeys.YB } },
            {UsaSecondAndThirdPageKeys.RMB , new Info{ IsEndNodePage=true, DisplayName = "人民币", Name=UsaSecondAndThirdPageKeys.RMB } },
            {UsaSecondAndThirdPageKeys.RY , new Info{ IsEndNodePage=true, DisplayName = "日元", Name=UsaSecondAndThirdPageKeys.RY } },
            {UsaSecondAndThirdPageKeys.OY , new Info{ IsEndNodePage=true, DisplayName = "欧元", Name=UsaSecondAndThirdPageKeys.OY } },
            {UsaSecondAndThirdPageKeys.MY , new Info{ IsEndNodePage=true, DisplayName = "美元", Name=UsaSecondAndThirdPageKeys.MY } },
            {UsaSecondAndThirdPageKeys.QTSP , new Info{ IsEndNodePage=true, DisplayName = "其他商品", Name=UsaSecondAndThirdPageKeys.QTSP } },
            {UsaSecondAndThirdPageKeys.BY , new Info{ IsEndNodePage=true, DisplayName = "白银", Name=UsaSecondAndThirdPageKeys.BY } },
            {UsaSecondAndThirdPageKeys.HJ , new Info{ IsEndNodePage=true, DisplayName = "黄金", Name=UsaSecondAndThirdPageKeys.HJ } },
            {UsaSecondAndThirdPageKeys.TRQ , new Info{ IsEndNodePage=true, DisplayName = "天然气", Name=UsaSecondAndThirdPageKeys.TRQ } },
            {UsaSecondAndThirdPageKeys.SY , new Info{ IsEndNodePage=true, DisplayName = "石油", Name=UsaSecondAndThirdPageKeys.SY } },
            {UsaSecondAndThirdPageKeys.ZQ , new Info{ IsEndNodePage=true, DisplayName = "债券", Name=UsaSecondAndThirdPageKeys.ZQ } },
            {"Product.AllUK" , new Info{ IsEndNodePage=true, DisplayName = "全部英股", Name="Product.AllUK", } },
            {"Product.WellKnownUK" , new Info{ IsEndNodePage=true, DisplayName = "知名英股", Name="Product.WellKnownUK", } },
            {"Product.enGDR" , new Info{ IsEndNodePage=true, DisplayName = "伦交所GDR", Name="Product.enGDR", } },
            {"Product.cnGDR" , new Info{ IsEndNodePage=true, DisplayName = "沪伦通GDR", Name="Product.cnGDR",  } },
            {"Product.GlobalIndex" , new Info{ IsEndNodePage=true, DisplayName = "环球指数", Name="Product.GlobalIndex", } },
            {"Product.ThreNewBoardIndex" , new Info{ IsEndNodePage=true, DisplayName = "股转指数", Name="Product.ThreNewBoardIndex", } },
            {"Product.BShareDelisting" , new Info{ IsEndNodePage=true, DisplayName = "B股退市", Name="Product.BShareDelisting", } },
            {"Product.BaseLayer" , new Info{ IsEndNodePage=true, DisplayName = "基础层", Name="Product.BaseLayer", } },
            {"Product.AShareDelisting" , new Info{ IsEndNodePage=true, DisplayName = "A股退市", Name="Product.AShareDelisting",  } },
            {"Product.FirstHang" , new Info{ IsEndNodePage=true, DisplayName = "首发挂牌",Name="Product.FirstHang",  } },
            {"Product.AddHang" , new Info{ IsEndNodePage=true, DisplayName = "增发挂牌", Name="Product.AddHang",  } },
            {"Product.DirectedConvertibleBonds" , new Info{ IsEndNodePage=true, DisplayName = "定向可转债", Name="Product.DirectedConvertibleBonds",  } },
            {"Product.PreferredStock" , new Info{ IsEndNodePage=true, DisplayName = "优先股",  Name="Product.PreferredStock", } },
            {"Product.BiddingTransfer" , new Info{ IsEndNodePage=false, DisplayName = "集合竞价转让", Name="Product.BiddingTransfer", } },
            {"Product.NewLayer" , new Info{ IsEndNodePage=true, DisplayName = "创新层", Name="Product.NewLayer", } },
            {"Product.MarketMakingLayer" , new Info{ IsEndNodePage=false, DisplayName = "做市转让",  Name="Product.MarketMakingLayer", } },
            {"Product.NewThreeMainPage" , new Info{ IsEndNodePage=true, DisplayName = "股转综合页",  Name="Product.NewThreeMainPage", } },
            {"Product.NightFutures", new Info { IsEndNodePage = false, DisplayName = "期货夜盘", Name="Product.NightFutures" } },
            {"Product.Option", new Info { IsEndNodePage = true, DisplayName = "期权", Name="Product.Option" } },
            {"Product.Gold", new Info{ IsEndNodePage=false, DisplayName = "中金所", Name="Product.Gold", } },
            {"Product.FuturePageZLHY", new Info{ IsEndNodePage=true, DisplayName = "主力合约", Name="Product.FuturePageZLHY" } },
            {"Product.MultipleFuturePage", new Info{ IsEndNodePage=true, DisplayName = "期货全景", Name="Product.MultipleFuturePage" } },
            {"Product.Foreign", new Info{ IsEndNodePage=false, DisplayName = "境外交易所", Name="Product.Foreign" } },

            {"Common.MyFavourite", new Info { IsEndNodePage = true, DisplayName = "自选股", Name="Common.MyFavourite" } },
            {"Product.ShanghaiGold", new Info { IsEndNodePage = true, DisplayName = "上海黄金", Name="Product.ShanghaiGold", } },
            {"Product.BuyBack", new Info { IsEndNodePage = true, DisplayName = "回购", Name="Product.BuyBack", } },
            {"Product.Convertible", new Info { IsEndNodePage = false, DisplayName = "可转债", Name="Product.Convertible" } },
            {"Product.Convertible.SHSZ", new Info { IsEndNodePage = true, DisplayName = "可转债（沪深）", Name="Product.Convertible.SHSZ", } },
            {"Product.Convertible.BeiJing", new Info { IsEndNodePage = true, DisplayName = "可转债（北证）", Name="Product.Convertible.BeiJing", } },
            {"Product.Convertible.NewThreeBoard", new Info { IsEndNodePage = true, DisplayName = "可转债（股转）", Name="Product.Convertible.NewThreeBoard", } },
            {"Product.Convertible.Delisting.ShenZhen", new Info { IsEndNodePage = true, DisplayName = "退市整理可转债", Name="Product.Convertible.Delisting.ShenZhen", } },
            {"Product.Convertible.Delisting.NewThreeBoard", new Info { IsEndNodePage = true, DisplayName = "退市可转债", Name="Product.Convertible.Delisting.NewThreeBoard", } },
            {"Product.EnterpriseBond", new Info { IsEndNodePage = true, DisplayName = "企业债", Name="Product.EnterpriseBond", } },
            {"Product.ShangBonds", new Info { IsEndNodePage = false, DisplayName = "上证债券", Name="Product.ShangBonds", } },
            {"Product.NationalBonds", new Info { IsEndNodePage = true, DisplayName = "国债", Name="Product.NationalBonds", } },
            {"Product.ShenBonds", new Info { IsEndNodePage = false, DisplayName = "深证债券", Name="Product.ShenBonds", } },
            {"Product.BeiBonds", new Info { IsEndNodePage = true, DisplayName = "北证债券", Name="Product.BeiBonds", } },
            {"Product.Municipals", new Info { IsEndNodePage = true, DisplayName = "地方债", Name="Product.Municipals", } },
            {"Product.DebtBonds", new Info { IsEndNodePage = true, DisplayName = "贴债", Name="Product.DebtBonds", } },
            {"Product.ReverseRate", new Info { IsEndNodePage = true, DisplayName = "反向汇率", Name="Product.ReverseRate", } },
            {"Product.BaseExchangeRate", new Info { IsEndNodePage = true, DisplayName = "基本汇率", Name="Product.BaseExchangeRate", } },
            {"Product.CrossRate", new Info { IsEndNodePage = true, DisplayName = "交叉汇率", Name="Product.CrossRate", } },
            {"Product.Strategic", new Info { IsEndNodePage = true, DisplayName = "策略宝", Name="Product.Strategic" } },
            {"Product.Iwencai", new Info { IsEndNodePage = true, DisplayName = "i问财", Name="Product.Iwencai" } },
            {"Product.Iwencai.Main", new Info { IsEndNodePage = true, DisplayName = "智能选股", Name="Product.Iwencai.Main" } },
            {"Product.LiveShow", new Info { IsEndNodePage = true, DisplayName = "直播", Name="Product.LiveShow" } },
            {"Product.Info", new Info { IsEndNodePage = false, DisplayName = "资讯", Name="Product.Info" } },
            {"Product.Queue", new Info{ IsEndNodePage = true, DisplayName = "买卖队列", Name="Product.Queue" } },
            {"Product.YanBao", new Info { IsEndNodePage = true, DisplayName = "研报", Name="Product.YanBao", } },
            {"Product.InfoIndustry", new Info { IsEndNodePage = true, DisplayName = "行业资讯", Name="Product.InfoIndustry", } },
            {"Product.RelativeQuotation", new Info{ IsEndNodePage = true, DisplayName = "关联报价", Name="Product.RelativeQuotation" } },
            {"Product.AwkwardnessVote",new Info { IsEndNodePage = true, DisplayName="重仓股", Name="Product.AwkwardnessVote" }},
            {"Product.MarketAnalysis",new Info { IsEndNodePage = true, DisplayName="盘面分析", Name="Product.MarketAnalysis" }},
            {"Product.Seats", new Info { IsEndNodePage = true, DisplayName = "券商席位", Name="Product.Seats" } },
            {"Product.AISimilarity", new Info { IsEndNodePage = true, DisplayName = "AI相似个股", Name="Product.AISimilarity" } },
            {"Product.HsList", new Info { IsEndNodePage = true, DisplayName = "沪深列表", Name="Product.HsList" } },
            {"Product.Watch", new Info { IsEndNodePage = true, DisplayName = "盯盘助手", Name="Product.Watch" } },
            {"Product.FutureIndustrtCategray",new Info { IsEndNodePage=false, DisplayName="行业分类", Name="Product.FutureIndustrtCategray"}},
            {"Product.ZTGG",new Info { IsEndNodePage=true, DisplayName="涨停个股", Name="Product.ZTGG"}},
            {"Product.ZBGG",new Info { IsEndNodePage=true, DisplayName="炸板个股", Name="Product.ZBGG"}},
            {"Product.FutureTrade",new Info { IsEndNodePage=true, DisplayName="期货交易", Name="Product.FutureTrade"}},
            {"Product.BetterSelectLayer", new Info { IsEndNodePage=true, DisplayName="精选层", Name="Product.BetterSelectLayer"}},
            {"Product.ContinuousBid", new Info { IsEndNodePage=true, DisplayName="连续竞价", Name="Product.ContinuousBid"}},
            {"Product.IssuingTransaction",new Info { IsEndNodePage=true, DisplayName="发行业务", Name="Product.IssuingTransaction"}},
            {"Product.LondonGold",new Info { IsEndNodePage=true, DisplayName="伦敦金", Name="Product.LondonGold"}},
            

            {"Product.IntradePosition",new Info { IsEndNodePage=true, DisplayName="持仓股", Name="Product.IntradePosition"}},
            {"Product.IntradeCanRepeal",new Info { IsEndNodePage=true, DisplayName="可撤", Name="Product.IntradeCanRepeal"}},
            {"Product.IntradeDeal",new Info { IsEndNodePage=true, DisplayName="成交", Name="Product.IntradeDeal"}},

            {"Product.HkHome", new Info { IsEndNodePage = true, DisplayName = "港股全景", Name="Product.HkHome" } },

            {"Product.REITs", new Info { IsEndNodePage = false, DisplayName = "REITs", Name="Product.REITs" } },
            {"Product.REITsHS", new Info { IsEndNodePage = true, DisplayName = "REITsHS", Name="Product.REITsHS" } },
            {"Product.REITsH", new Info { IsEndNodePage = true, DisplayName = "REITsH", Name="Product.REITsH" } },
            {"Product.REITsS", new Info { IsEndNodePage = true, DisplayName = "REITsS", Name="Product.REITsS" } },
            {"Product.limitUpAnalyse", new Info { IsEndNodePage = true,  DisplayName = "涨停复盘",  Name="Product.limitUpAnalyse", }},
            {"Product.NewShare.Data" , new Info{ IsEndNodePage = true, DisplayName = "新股数据", Name="Product.NewShare.Data" } },
            {"Product.BuyNewStock" , new Info{ IsEndNodePage = true, DisplayName = "新股申购", Name="Product.BuyNewStock" } },
            {"Product.HoldStock" , new Info{ IsEndNodePage = true, DisplayName = "持仓股", Name="Product.HoldStock" } },
            {"NotificationCenterWidget.Recommend" , new Info{ IsEndNodePage = true, DisplayName = "推荐", Name="NotificationCenterWidget.Recommend" } },
            {"NotificationCenterWidget.Message" , new Info{ IsEndNodePage = true, DisplayName = "消息", Name="NotificationCenterWidget.Message" } },
        };

        /// <summary>
        /// Static initializers run in the order they appear, so this merge must stay below both
        /// tables it reads. ToDictionary throws ArgumentException if a key appears in both tables,
        /// and during type initialization that surfaces as TypeInitializationException on every
        /// access to BratenorData.
        /// </summary>
        public static readonly Dictionary<string, Info> PathNodes = FirstNavigationPathNodes.Concat(SecondAndThirdNavigationPathNodes)
            .ToDictionary(kv => kv.Key, kv => kv.Value);

        /// <summary>
        /// Counter behind GetOpNumber. It is only changed through Interlocked calls there, so
        /// concurrent callers each get a distinct increment until the wrap at one million.
        /// </summary>
        private static int m_action_rank = 0;
        /// <summary>
        /// Starts as string.Empty and is filled by the static constructor. Code that reads it
        /// during the SendPathActionLazy call in that constructor still sees the empty initializer.
        /// </summary>
        internal static string SoftwareVersion = string.Empty;
        /// <summary>
        /// Like SoftwareVersion, it holds string.Empty until the static constructor reaches its
        /// assignment, which comes after the lazy path call.
        /// </summary>
        internal static string OsVersion = string.Empty;
        /// <summary>
        /// The static constructor assigns false here again, so this field holds false when type
        /// initialization ends, whatever the initializer says.
        /// </summary>
        internal static bool IsDelegate = false;
        /// <summary>
        /// Filled by the static constructor from a special config entry. ConvertToStatic does not
        /// read this field; it reads the mark carried on each model.
        /// </summary>
        internal static string Mark = string.Empty;

        /// <summary>
        /// 是否为一键申购状态
        /// </summary>
        public static bool IsMiniAppNarrow = false;

        /// <summary>
        /// 默认第一个界面
        /// </summary>
        public static string DefaultFirstPage { get; set; } = PageNames.FavouritesPage;

        /// <summary>
        /// 当前页面路径
        /// </summary>
        internal static string[] cur_page_path = new string[4] { "", "", "", "" };

        /// <summary>
        /// 是否新用户
        /// </summary>
        public static bool is_new_user = false;

        /// <summary>
        /// 屏蔽软件标识
        /// </summary>
        internal static List<string> ShieldingMarkList = new List<string>();

        /// <summary>
        /// 模块名对应的导航路径，一个模块与页面导航可能为1对多的关系
        /// 因此从导航界面传过来的路径，必须以列表形式保存，以便需要时获取它们
        /// </summary>
        private static Dictionary<string, List<string>> ModulePathPair = new Dictionary<string, List<string>>();

        /// <summary>
        /// 操作类型与字符串的对应
        /// </summary>
        internal static Dictionary<BratenorBurying, string> Burying_Type_Value = new Dictionary<BratenorBurying, string>()
        {
            {BratenorBurying.action, "act" },
            {BratenorBurying.status, "sta" },
            { BratenorBurying.show, "show" },
            { BratenorBurying.None, string.Empty }
        };

        /// <summary>
        /// To模块的操作类型与鼠标动作的对应
        /// </summary>
        internal static Dictionary<string, List<Tuple<BratenorInputDevice, BratenorUserInput>>> ToModuleOpPair = new Dictionary<string, List<Tuple<BratenorInputDevice, BratenorUserInput>>>();

        /// <summary>
        /// 鼠标输入类型与字符串的对应
        /// </summary>
        /// <remarks>click</remarks>
        /// <remarks>dbClick</remarks>
        /// <remarks>cRoll</remarks>
        internal static Dictionary<BratenorUserInput, string> Input_Type_Value = new Dictionary<BratenorUserInput, string>
        {
            { BratenorUserInput.click, "ck" },
            { BratenorUserInput.d_click, "d-ck" },
            { BratenorUserInput.c_roll, "crl" },
            { BratenorUserInput.roll, "rl" },
            { BratenorUserInput.roll_right, "rl-r" },
            { BratenorUserInput.extra, string.Empty }
        };

        /// <summary>
        /// 输入设备类型与字符串的对应
        /// </summary>
        /// <remarks>keyborad</remarks>
        /// <remarks>mouse</remarks>
        internal static Dictionary<BratenorInputDevice, string> Op_Type_Value = new Dictionary<BratenorInputDevice, string>
        {
            { BratenorInputDevice.mouse, "mu" },
            { BratenorInputDevice.keyborad, "kb" },
            { BratenorInputDevice.touch_pad, "tp" },
            { BratenorInputDevice.none, string.Empty }
        };

        /// <summary>
        /// 缓存的数据
        /// </summary>
        public static List<BratenorModel> CachedData = new List<BratenorModel>();

        /// <summary>
        /// 操作记录
        /// </summary>
        public static Stack<BratenorModel> StackCachedData = new Stack<BratenorModel>(30);

        /// <summary>
        /// 指标术语对照
        /// </summary>
        public static Dictionary<string, string> Index_Name_Value = new Dictionary<string, string>()
        {
            {"WR", "WR"},
            {"volume", "成交量"},
            {"amount", "成交额"},
            {"zhuli", "主力"},
            {"position", "持仓量"},
            {"BBI", "牛熊线"},
            {"9zhuan", "神奇九转"},
            {"DKX", "多空线"},
            {"MA", "均线"},
            {"BOLL", "BOLL"},
            {"EXPMA", "EXPMA"},
            {"ENE", "ENE"},
            {"OBV", "OBV"},
            {"MACD", "MACD"},
            {"KDJ", "KDJ"},
            {"RSI", "RSI"},
            {"BIAS", "BIAS"},
            {"VR", "VR"},
            {"ASI", "ASI"},
            {"CCI", "CCI"},
            {"DMI", "DMI"},
            {"ZDJS", "涨跌家数"}
        };

        /// <summary>
        /// 是否点击组合指标
        /// </summary>
        public static bool IsCombinationSelected { get; set; }

        /// <summary>
        /// Read by GetHSindex, which appends "_盘口" to it. While it is unset (null), that
        /// concatenation gives just "_盘口", because C# treats a null string operand as empty.
        /// </summary>
        public static string table_Item_Location;

        /// <summary>
        /// Starts as Security.BadSecurity rather than null, so code that reads it before any
        /// assignment gets an object and not a null reference.
        /// </summary>
        public static Security current_security = Security.BadSecurity;

        #region 新规则相关的数据

        /// <summary>
        /// 格式化字符串,表示获取当前状态时，布局左右上下的文字直接获取不存在空值，而是根据有没有选中
        /// 选中了就加入
        /// </summary>
        private static List<string> format_strings = new List<string>()
        {
            "上","左","右","下"
        };

        /// <summary>
        /// 快讯是否打开
        /// </summary>
        internal static bool FlashNewsOpen = false;

        /// <summary>
        /// 延迟获取的字段
        /// </summary>
        internal static Dictionary<BratenorField, Func<string>> LaziliyGetFunc = new Dictionary<BratenorField, Func<string>>
        {
            { BratenorFields.User_ID, GetUserId }
        };

        /// <summary>
        /// 页面状态埋点
        /// </summary>
        internal static List<GlobalStatus> Get_Page_Status_Func = new List<GlobalStatus>
        {
            new GlobalStatus { page = PageNames.FavouritesPage, func = GetFavoriteStatus, statusName = "模块状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetQuotationStatus, statusName = "模块状态" },
            new GlobalStatus { page = PageNames.ChineseMarketPage, func = GetChinamarketStatus, statusName = "模块状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetRightBottomStatus, statusName = "盘口状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetHsCandleSeriesCount, statusName = "指标状态" },
            new GlobalStatus { page = PageNames.GlobalPage, func = GetMiniAppStatus, statusName = "小窗" },
            new GlobalStatus { page = PageNames.FavouritesPage, func = GetSelfstockHeaderItemsStatus, statusName = "表头项状态_表头项", send_as_keyvalue = true, key = "表头项状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetQuoteHeaderItemsStatus, statusName = "表头项状态_表头项", send_as_keyvalue = true, key = "表头项状态" },
            new GlobalStatus { page = PageNames.FavouritesPage, func = GetStrategyStatus, statusNameFormat = "板块{0}_策略板块条件_策略板块", send_as_keyvalue = true, key = "策略板块条件" },
            new GlobalStatus { page = PageNames.GlobalPage, func = GetNotificationSetttings, statusName = "消息中心" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetDanmuStatus, statusName = "弹幕状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetBTSStatus, statusName = "买卖点状态" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetSimpleF10Status, statusName = "简F10" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetHSindex, statusName = "沪深指数" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetFlashNews, statusName = "快讯" },
            new GlobalStatus { page = PageNames.GlobalMarketPage, func = GetLightChartStatus, statusName = "指数_简版图表" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetBigTradeStatus, statusName = "大单异动" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetBigTradeWaringStatus, statusName = "全市场推送" },
            new GlobalStatus { page = PageNames.QuotationPage, func = GetGujiaStatus, statusName = "固价状态" },
            new GlobalStatus { page = PageNames.GlobalPage, func = GetSystemResolutionInfo, statusName = "分辨率" },
            new GlobalStatus { page = PageNames.GlobalPage, func = GetSoftLinkInfo, statusName = "软渲染状态" },
        };

        /// <summary>
        /// 新规则下的状态埋点
        /// </summary>
        public static List<GlobalStatus> GetPageStatusFuncNewRules = new List<GlobalStatus>
        {
            new GlobalStatus { func = GetLeftItemStatus, statusNameList = new List<string> { "个股", "自选股", "预览设置" } },
            new GlobalStatus { func = GetThemeTypes, statusNameList = new List<string> { "主导航", "皮肤设置" } },
            new GlobalStatus { func = GetBidAskCount, statusNameList = new List<string> { "个股", "盘口", "买卖档位", "设置" } },
            new GlobalStatus { func = GetThemeMode, statusNameList = new List<string> { "主导航", "系统设置" } },
            new GlobalStatus { func = GetCmOpen, statusNameList = new List<string> { "个股", "筹码分布详细信息" } },
            new GlobalStatus { func = GetRealTimeValuationLineStatus, statusNameList = new List<string> { "个股", "图表", "分时", "实时估值线" } },
            new GlobalStatus { func = GetUnderlyingStockLineStatus, statusNameList = new List<string> { "个股", "图表", "分时", "正股走势线" } },
            new GlobalStatus { func = GetCourierState, statusNameList = new List<string> { "个股", "k线", "分时", "同花顺速递" } },
            new GlobalStatus { func = GetTrendBTSpointStatus, statusNameList = new List<string> { "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时买卖点" } },
            new GlobalStatus { func = GetTrendPositionStatus, statusNameList = new List<string> { "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时持仓成本线" } },
            new GlobalStatus { func = GetTrendConditionStatus, statusNameList = new List<string> { "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时条件单" } },
            new GlobalStatus { func = GetCandleBTSpointStatus, statusNameList = new List<string> { "个股", "图表", "K线", "右键菜单", "交易K线标记", "K线买卖点" } },
            new GlobalStatus { func = GetCandlePositionStatus, statusNameList = new List<string> { "个股", "图表", "K线", "右键菜单", "交易K线标记", "K线持仓成本线" } },
            new GlobalStatus { func = GetCandleConditionStatus, statusNameList = new List<string> { "个股", "图表", "K线", "右键菜单", "交易K线标记", "K线条件单" } },
            new GlobalStatus { func = GetTrendEndalriVoStatus, statusNameList = new List<string> { "个股", "图表", "分时", "右键菜单", "交易分时标记", "分时委托线" } },
            new GlobalStatus { func = GetTrendEndalriVoShowNumberAccount, statusNameList = new List<string> { "个股", "图表", "分时", "分时委托线" } },
            new GlobalStatus { func = GetTrendEndalriVoIsLock, statusNameList = new List<string> { "个股", "图表", "分时", "分时委托线" } },
            new GlobalStatus { func = GetTrendConditionIsLock, statusNameList = new List<string> { "个股", "图表", "分时", "条件单" } },
            new GlobalStatus { func = GetTrendConditionIsLock, statusNameList = new List<string> { "个股", "图表", "K线", "条件单" } },
            new GlobalStatus { func = GetTrendAveLineStatus, statusNameList = new List<string> { "图表管理", "均价线" } },
            new GlobalStatus { func = GetTrendPriceCageStatus, statusNameList = new List<string> { "个股", "图表", "分时", "右键菜单", "交易价格笼子" } },
            new GlobalStatus { func = GetFavoritePageWidgetCount, statusNameList = new List<string> { "自选", "自选股", "组件数量" } },
            new GlobalStatus { func = GetTrendKLineVisibleStatus, statusNameList = new List<string> { "个股", "图表", "分时", "指标叠加", "开启" } },
            new GlobalStatus { func = GetTrendKLineStatus, statusNameList = new List<string> { "个股", "图表", "分时", "指标叠加" } },
            new GlobalStatus { func = GetCrossLineStatus, statusNameList = new List<string> { "图表管理", "十字线显隐" } },
            new GlobalStatus { func = GetFloatWindowTypeStatus, statusNameList = new List<string> { "图表管理", "十字线浮窗" } },
            new GlobalStatus { func = GetZoomTrendAndCandleStatus, statusNameList = new List<string> { "图表管理", "缩放分时K线" } },
            new GlobalStatus { func = GetTrendLineDrawShadowStatus, statusNameList = new List<string> { "图表管理", "分时线阴影" } },
            new GlobalStatus { func = GetAverageLineStatus, statusNameList = new List<string> { "图表管理", "均价线" } },
            new GlobalStatus { func = GetJiheStatus, statusNameList = new List<string> { "图表管理", "盘前集合竞价" } },
            new GlobalStatus { func = GetLimitCandleUpStatus, statusNameList = new List<string> { "图表管理", "涨停变色" } },
            new GlobalStatus { func = GetLimitCandleDownStatus, statusNameList = new List<string> { "图表管理", "跌停变色" } },
            new GlobalStatus { func = GetCandleGapTypeStatus, statusNameList = new List<string> { "图表管理", "缺口显示" } },
            new GlobalStatus { func = GetBlockManagerHighlightPositionStatus, statusNameList = new List<string> { "自选", "自选股", "板块管理", "我的持仓", "持仓股高亮" } },
            new GlobalStatus { func = GetChinaMarketCustomEditPageStatus, statusNameList = new List<string> { "个股", "盘口" } },
            new GlobalStatus { func = GetAiTopBottomStatus, statusNameList = new List<string> { "个股", "分时", "指标", "AI分时顶底" } },
            new GlobalStatus { func = GetMainCapitalStatus, statusNameList = new List<string> { "个股", "K线", "指标", "主力密码" } },
            new GlobalStatus { func = GetMagicWaveStatus, statusNameList = new List<string> { "个股", "K线", "指标", "神奇电波" } },
            new GlobalStatus { func = GetListSettingIncreaseStatus, statusNameList = new List<string> { "列表设置", "数据高亮", "涨幅" } },
            new GlobalStatus { func = GetListSettingIncreaseSpeedStatus, statusNameList = new List<string> { "列表设置", "数据高亮", "涨速" } },
            new GlobalStatus { func = GetListSettingVolumeRatioStatus, statusNameList = new List<string> { "列表设置", "数据高亮", "量比" } },
            new GlobalStatus { func = GetUseHsL2Login, statusNameList = new List<string> { "全局", "账户设置", "level2行情开关" } },
            new GlobalStatus { func = GetQuotationPageLeftFoldBtnStatus, statusNameList = new List<string> { "个股", "左侧栏" } },
            new GlobalStatus { func = GetIndicatorScalableSelected, statusNameList = new List<string> { "个股", "图表", "K线" } },
            new GlobalStatus { func = GetMutilPeriodReticleLink, statusNameList = new List<string> { "个股", "图表", "多周期图", "十字线联动" } },
            new GlobalStatus { func = GetMutilPeriodDatePointLink, statusNameList = new List<string> { "个股", "图表", "多周期图", "时点联动" } },
            new GlobalStatus { func = GetMutilPeriodDateRangeLink, statusNameList = new List<string> { "个股", "图表", "多周期图", "时间范围联动" } },
            new GlobalStatus { func = GetMutilPeriodIndicatorLink, statusNameList = new List<string> { "个股", "图表", "多周期图", "指标联动" } },
            new GlobalStatus { func = GetLeftSideBarTableInfo, statusNameList = new List<string> { "表格页边栏" } },
            new GlobalStatus { func = GetLeftSideBarQuotationPageInfo, statusNameList = new List<string> { "个股页边栏" } },
            new GlobalStatus { func = GetLeftSideBarExpandInfo, statusNameList = new List<string> { "边栏展开" } },
            new GlobalStatus { func = GetWatchAssistVoiceState, statusNameList = new List<string> { "短线精灵", "语音播报" } },
        };

        /// <summary>
        /// 行情中带钱数据的标记
        /// </summary>
        internal static readonly Dictionary<string, bool> TRADEDETAIL_SHOWMONEY = new Dictionary<string, bool>();

        /// <summary>
        /// 输入相关的字段
        /// </summary>
        internal static List<BratenorField> Input_KeyValuePairs = new List<BratenorField>
        {
            BratenorFields.Action_Name,
            BratenorFields.Op_Type,
            BratenorFields.Input_Type,
            BratenorFields.Burying_Type,
            BratenorFields.Security_Code,
            BratenorFields.Security_Market,
            BratenorFields.Extra_01,
            BratenorFields.Extra_02,
            BratenorFields.Extra_03,
            BratenorFields.Extra_Fields
        };

        /// <summary>
        /// 全部字段的顺序
        /// </summary>
        internal static List<BratenorField> All_Ordered_KeyValuePairs = new List<BratenorField>
        {
            BratenorFields.Op_No,
            BratenorFields.Op_Time,
            BratenorFields.Theme_Type,
            BratenorFields.Is_Delegate,
            BratenorFields.User_ID,
            BratenorFields.Qs_ID,
            BratenorFields.OS_Version,
            BratenorFields.Software_Version,
            BratenorFields.Action_Name,
            BratenorFields.Op_Type,
            BratenorFields.Input_Type,
            BratenorFields.Burying_Type,
            BratenorFields.Security_Code,
            BratenorFields.Security_Market,
            BratenorFields.Extra_01,
            BratenorFields.Extra_02,
            BratenorFields.Extra_03,
            BratenorFields.Extra_Fields,
            BratenorFields.Mark
        };

        /// <summary>
        /// 新规则下全部字段的顺序
        /// </summary>
        internal static List<BratenorField> All_Ordered_KeyValuePairs_new_rule = new List<BratenorField>
        {
            BratenorFields.Op_No,
            BratenorFields.Op_Time,
            BratenorFields.Theme_Type,
            BratenorFields.Is_Delegate,
            BratenorFields.User_ID,
            BratenorFields.Qs_ID,
            BratenorFields.OS_Version,
            BratenorFields.Software_Version,
            BratenorFields.Action_Name,
            BratenorFields.Burying_Type,
            BratenorFields.Mouse_Input,
            BratenorFields.Key_Input,
            BratenorFields.Security_Market,
            BratenorFields.Security_Code,
            BratenorFields.Extra_01,
            BratenorFields.Extra_02,
            BratenorFields.Extra_03,
            BratenorFields.Extra_Fields,
            BratenorFields.Mark
        };

        #endregion

        /// <summary>
        /// The static constructor runs before the first access to any static member, after all the
        /// field initializers above have run in order. This includes setting DefaultFirstPage, so
        /// the path seeded here is always the initializer's FavouritesPage value, even when a
        /// caller's first action is to assign a different default page. An exception thrown here
        /// makes every later use of BratenorData fail with TypeInitializationException.
        /// </summary>
        static BratenorData()
        {
            // Seeds level 0 of the current path and clears levels 1 to 3. Passing false means
            // SendPathAction is not called here. DefaultFirstPage has already been set by its
            // initializer, because field initializers run before the static constructor body.
            SetCurPath(0, DefaultFirstPage, false);
            // Runs after the path seed, so a read of the current path during this call sees the
            // default page. The version and mark fields below are still empty at this point.
            WeldalioBratenor.Current.SendPathActionLazy();
            // The executable version is stored once per process. Later changes to the file on disk
            // do not reach this field.
            SoftwareVersion = AppHelpers.GetExeVersion();
            // The Windows version name is likewise read once here, at type initialization.
            OsVersion = SystemInfosHelper.GetWindowsVersionName();
            IsDelegate = false;
            // If this call throws, the type fails to initialize, and every later use of
            // BratenorData throws TypeInitializationException.
            Mark = Helpers.GetSpecialConfig(Functions.Bratenor_Data_Mark, "weldalio");
        }

        /// <summary>
        /// 当前路径
        /// </summary>
        /// <param name="index"> 当前层数 0为一级路径，1为二级路径，以此类推</param>
        /// <returns></returns>
        public static string GetCurPath(int index = 0)
        {
            // Levels run from 0 to 3 because cur_page_path has four slots. An index above 3
            // returns string.Empty. A negative index passes this test and then throws
            // IndexOutOfRangeException on the array read below.
            if (index > cur_page_path.Length - 1) 
            { 
                // Callers that ask for a level deeper than the tracked four get an empty string,
                // the same value an unset level holds.
                return string.Empty;
            }
            // Unset levels hold string.Empty, never null, because the array initializer and
            // SetCurPath only store empty strings or caller values. A caller can still store null
            // through the value argument.
            return cur_page_path[index];
        }

        /// <summary>
        /// 获取当前路径
        /// </summary>
        /// <param name="symbol">拼接路径的字符</param>
        /// <returns></returns>
        public static string GetCurrentPath(char symbol)
        {
            // Builds the breadcrumb text. For example, with levels {"K", "Product.HsA", "", ""},
            // where "K" is a key in FirstNavigationPathNodes, and '>' as the symbol, the result is
            // the display name of K followed by ">Product.HsA". Empty levels are skipped.
            var s = new StringBuilder();
            // ToArray gives a new array. The display-name substitution below therefore changes
            // only the copy, and cur_page_path keeps the raw key that IsCurrent and
            // SetBratenorFirstPathNode compare against.
            string[] path = cur_page_path.ToArray();
            // cur_page_path is created with four slots and never replaced in this class, so this
            // test holds unless another assembly assigns a shorter array to the internal field.
            if (path.Length > 0)
            {
                // Only level 0 is translated to a display name. Deeper levels are appended exactly
                // as stored, even when they match keys in SecondAndThirdNavigationPathNodes.
                var first_node = path.First();
                // A level-0 key that is missing from the first-level table, including an empty
                // one, is kept as it is. An empty entry is then dropped by the loop below.
                if (FirstNavigationPathNodes.ContainsKey(first_node))
                {
                    path[0] = FirstNavigationPathNodes[first_node].DisplayName;
                }
            }

            // Every non-empty level is appended followed by the separator, so the text always ends
            // with one extra symbol when anything was appended.
            foreach (var p in path)
            {
                // Null and empty levels are both skipped, so a cleared deeper level never leaves a
                // doubled separator such as "A>>B".
                if (!string.IsNullOrEmpty(p))
                    s.Append(p + symbol);
            }
            // Removes the one trailing separator the loop leaves. The length test keeps an
            // all-empty path from indexing into an empty builder, so that case returns "".
            if (s.Length > 0 && s[s.Length - 1] == symbol)
            {
                // Exactly one character is removed. A level value that itself ends with the
                // separator keeps its own final character, because only the appended separator is
                // taken off.
                s = s.Remove(s.Length - 1, 1);
            }
            // The path array is left unchanged by this method. Only the returned string shows the
            // display name for level 0.
            return s.ToString();
        }

        /// <summary>
        /// 设置当前路径
        /// </summary>
        /// <param name="index"> 设置路径 0为一级路径，1为二级路径，以此类推</param>
        /// <param name="value"> 要设置的值</param>
        /// <summary>The level's entry of the current path (076's favourites page names the level).</summary>
        public static void SetCurPath(ePageNodeLevel level, string value, bool is_push = false) => SetCurPath((int)level, value, is_push);

        /// <summary>
        /// Sets one level and clears every deeper level. For example, with {A, B, C, D}, a call
        /// with index 1 and value X gives {A, X, "", ""}. An index of 4 or more changes nothing. A
        /// negative index throws on the first array write.
        /// </summary>
        public static void SetCurPath(int index, string value, bool is_push = false)
        {
            // Clearing starts at the target level and runs to the end, so a stale deeper level
            // cannot survive a change at a shallower one.
            for (int i = index; i < cur_page_path.Length; i++)
            {
                // Each slot from index onward is first emptied. Only the target slot then gets the
                // new value, and levels above index stay untouched.
                cur_page_path[i] = string.Empty;
                if (i == index)
                    cur_page_path[i] = value;
            }
            // The push happens after the array is fully updated, so SendPathAction runs with the
            // new path already in place.
            if (is_push)
            {
                // Called only when is_push is true. The static constructor and
                // SetBratenorFirstPathNode both leave is_push at false, so neither one triggers
                // this call.
                WeldalioBratenor.Current.SendPathAction();
            }
        }

        /// <summary>
        /// 设置cbas首路径节点
        /// </summary>
        /// <param name="pageKey">新的路径节点</param>
        public static void SetBratenorFirstPathNode(string pageKey)
        {
            // Level 0 is compared with the raw key, and the key itself is stored, known or not, as
            // the static constructor and SetCurPath store it, so IsCurrent and GetCurrentPath find
            // it. Calling this twice with the same key leaves the deeper levels alone the second
            // time, and no call is pushed from here.
            if (GetCurPath(0).Equals(pageKey) == false)
            {
                // This reset also clears levels 1 to 3. A page switch therefore drops the old
                // page's deeper path, while the same key passed twice keeps it.
                SetCurPath(0, pageKey);
            }
        }

        /// <summary>
        /// 当前页面是不是指定页面
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static bool IsCurrent(string pageName)
        {
            // The comparison is an ordinal string Equals against the raw level-0 key, not its
            // display name. A null pageName returns false, and a display name such as "自选" does
            // not match a key.
            return cur_page_path[0].Equals(pageName);
        }

        /// <summary>
        /// 设置模块所在的路径
        /// </summary>
        /// <param name="moduleKey">模块唯一标识</param>
        /// <param name="cur">当前路径位置 0为一级菜单，1为二级菜单，以此类推</param>
        /// <param name="path">路径</param>
        public static void set_cur_module_path(string moduleKey, int cur, string path)
        {
            // ModulePathPair is private and only this method adds to it. Each list gets exactly
            // one entry when it is created and is never grown afterwards, so every stored list has
            // a count of 1.
            List<string> moduleList;
            // An existing module keeps its list object. Only entries in that list are overwritten,
            // so the dictionary never holds two lists for one module.
            if (ModulePathPair.TryGetValue(moduleKey, out moduleList))
            {
                // The loop runs only when cur is below the list's count. Because each list holds
                // one entry, it clears that entry for cur 0 and does nothing for cur of 1 or more.
                for (int i = cur; i < moduleList.Count; i++)
                {
                    moduleList[i] = string.Empty;
                }
                // An empty or null path at level 0 takes its value from the current level-0 page
                // key, not its display name.
                if(cur == 0 && string.IsNullOrEmpty(path))
                {
                    moduleList[0] = cur_page_path[0];
                }
                else if(cur == 0)
                {
                    // A non-empty path is stored as the key it was given.
                    moduleList[0] = path;
                    return;
                }
                // With a one-entry list, only cur 0 passes this test. A call with cur 1 or more on
                // a module that is already known leaves its list unchanged.
                if (moduleList.Count > cur)
                {
                    moduleList[cur] = path;
                }
            }
            else
            {
                // The first sight of a module creates its list and registers it before the value
                // is added. Adding a key that is already present cannot happen here, because
                // TryGetValue has just missed.
                moduleList = new List<string>();
                // Dictionary.Add throws ArgumentNullException for a null moduleKey. TryGetValue
                // above throws the same exception first, so a null key never reaches this line.
                ModulePathPair.Add(moduleKey, moduleList);
                // On the first call for a module, the value is stored at index 0 whatever cur is.
                // With cur 0, an empty path takes the current level-0 page and any other path is
                // stored as the key it was given.
                string actualPath = path;
                if(cur == 0 && string.IsNullOrEmpty(actualPath))
                {
                    actualPath = cur_page_path[0];
                }
                // The list now holds its single entry. Later calls for this module take the branch
                // above and only overwrite index 0.
                moduleList.Add(actualPath);
            }
        }

        /// <summary>
        /// 用于判断，某模块按钮是否处于给定页面下
        /// </summary>
        /// <param name="moduleKey"></param>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static bool Is_Module_In_Current_Page(string moduleKey, string pageName)
        {
            // An unknown module gives "" from get_module_path, which matches only an Info whose
            // Name is empty. A pageName missing from PathNodes throws KeyNotFoundException,
            // because the indexer is used rather than TryGetValue.
            return get_module_path(moduleKey, 0).Equals(PathNodes[pageName].Name);
        }

        /// <summary>
        /// 获取模块在指定深度下的路径
        /// </summary>
        /// <param name="moduleKey">模块唯一标识</param>
        /// <param name="cur">深度值</param>
        /// <returns></returns>
        public static string get_module_path(string moduleKey, int cur = 0)
        {
            // Returns the stored entry at depth cur, or "" when the module is unknown or the list
            // is too short. Since lists hold one entry, any cur other than 0 returns "".
            List<string> moduleList;
            if (ModulePathPair.TryGetValue(moduleKey, out moduleList) &&
                moduleList.Count > cur)
            {
                // The count test above also blocks a cur at or past the end. A negative cur passes
                // that test and throws ArgumentOutOfRangeException on this read.
                return moduleList[cur];
            }
            // Empty rather than null, so callers such as Is_Module_In_Current_Page can call Equals
            // on the result without a null check.
            return string.Empty;
        }

        /// <summary>
        /// 添加To模块对应的操作类型
        /// </summary>
        /// <param name="moduleKey">模块唯一标识</param>
        /// <param name="opType">操作事件</param>
        /// <param name="inputType">输入设备类型</param>
        public static void add_cur_to_module_op(string moduleKey, BratenorInputDevice opType, BratenorUserInput inputType)
        {
            // Records one (device, input) pair per call. Pairs are appended with no duplicate
            // check, so two identical calls leave two identical entries.
            List<Tuple<BratenorInputDevice, BratenorUserInput>> operationList = null;
            if (ToModuleOpPair.TryGetValue(moduleKey, out operationList))
            {
                // The existing list is changed in place. Any caller holding a reference from
                // ToModuleOpPair sees the new pair at once.
                operationList.Add(new Tuple<BratenorInputDevice, BratenorUserInput>(opType, inputType));
            }
            else
            {
                // First use of a module key creates its list holding this first pair, then
                // registers it.
                operationList = new List<Tuple<BratenorInputDevice, BratenorUserInput>>();
                operationList.Add(new Tuple<BratenorInputDevice, BratenorUserInput>(opType, inputType));
                // Add is safe from duplicate-key errors here, because TryGetValue has just missed
                // this key. There is no locking, so concurrent first calls for one key are not
                // guarded.
                ToModuleOpPair.Add(moduleKey, operationList);
            }
        }

        /// <summary>
        /// 添加To模块对应的操作，调用方未给出输入设备和输入类型
        /// </summary>
        /// <param name="moduleKey">模块唯一标识</param>
        public static void add_cur_to_module_op(string moduleKey)
        {
            // Stores a pair built from the none members of both enums. Input_Type_Value has no
            // entry for BratenorUserInput.none, so a GetValue lookup with that member from those
            // tables would throw KeyNotFoundException.
            add_cur_to_module_op(moduleKey, BratenorInputDevice.none, BratenorUserInput.none);
        }

        /// <summary>
        /// 清除指定模块的操作类型
        /// </summary>
        /// <param name="moduleKey">模块唯一标识</param>
        public static void clear_cur_to_module_op(string moduleKey)
        {
            // TryGetValue replaces this variable with the stored list, or with null when the key
            // is missing, so Clear below only ever runs on a registered list.
            var opList = new List<Tuple<BratenorInputDevice, BratenorUserInput>>();
            if (ToModuleOpPair.TryGetValue(moduleKey, out opList))
            {
                // The list is emptied but stays registered under the key. A later
                // add_cur_to_module_op call for this module appends to the same list object.
                opList.Clear();
            }
        }

        /// <summary>
        /// 获得获取对应枚举的输出字符信息
        /// </summary>
        /// <param name="keypair">枚选关键字和信息</param>
        /// <param name="key">枚选关键字</param>
        /// <returns>对应的信息</returns>
        public static string GetValue<T>(Dictionary<T, string> keypair, T key)
        {
            // The Dictionary indexer throws KeyNotFoundException when the key is absent, so each
            // enum value that ConvertToStatic passes must have an entry in the table it is looked
            // up in.
            return keypair[key];
        }

        /// <summary>
        /// 缓存最近的操作记录
        /// </summary>
        /// <param name="model"></param>
        public static void PushModel(BratenorModel model)
        {
            // Once 30 are held, the stack is rebuilt from the 29 newest models, so the oldest entry
            // is dropped and the recent ones stay. The 30 passed to the Stack constructor is only
            // an initial capacity, so this check is what keeps the count at 30.
            if (StackCachedData.Count >= 30)
            {
                // Stack enumeration runs from top to bottom, so Take(29) gets the 29 newest
                // models, newest first. Reverse puts them oldest first, and pushing them in that
                // order puts the newest one back on top.
                var recent = StackCachedData.Take(29).Reverse().ToList();
                // The stack is emptied before the rebuild. Without this, the 29 pushes would stack
                // on top of the 30 already held.
                StackCachedData.Clear();
                foreach (var item in recent)
                {
                    // After this loop the stack holds 29 models in their original order. The push
                    // below makes the count 30 again.
                    StackCachedData.Push(item);
                }
            }
            // The new model always goes on top, so Peek returns the most recent model.
            StackCachedData.Push(model);
        }

        /// <summary>
        /// 获取操作序号，达到上限后归零
        /// </summary>
        /// <returns></returns>
        internal static int GetOpNumber()
        {
            // Increment returns the new value atomically, so each caller gets its own number. From
            // 0 the first call returns 1.
            var ret = Interlocked.Increment(ref m_action_rank);
            // Wraps once the counter reaches one million. For example, when the counter is at
            // 999999, the next increment returns 1000000 and this branch runs.
            if (ret >= 1000000)
            {
                // Exchange sets the counter to 0 and returns the value it replaced, in the example
                // 1000000. The following call then returns 1, so the numbers run from 1 to one
                // million and then start again.
                return Interlocked.Exchange(ref m_action_rank, 0);
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// 得到时间戳
        /// </summary>
        /// <returns>时间戳</returns>
        internal static long GetOpTime(bool is_lazy)
        {
            // Two time sources. The non-lazy path uses the server time from DataCenter, while the
            // lazy path uses only the local clock and makes no call to DataCenter.
            if (!is_lazy)
            {
                // The server time is converted by the helper. The unit of the result is whatever
                // DateTimeToUnixTimeStamp returns.
                return WeldalioHelper.DateTimeToUnixTimeStamp(DataCenter.Current.ServerTimeV2);
            }
            else
            {
                // TimeZone.ToLocalTime treats the unspecified-kind epoch as UTC and converts it to
                // local wall time. In a UTC+8 zone, unix_time becomes 08:00 on 1 January 1970.
                TimeZone zone = TimeZone.CurrentTimeZone;
                DateTime unix_time = zone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                // Local DateTime.Now minus the local-time epoch gives the UTC-based elapsed time.
                // Dividing the ticks by 10,000,000, the number of ticks in one second, gives whole
                // seconds since the Unix epoch, with any fraction dropped.
                var s = (DateTime.Now.Ticks - unix_time.Ticks) / 10000000;
                return s;
            }
        }

        /// <summary>
        /// 获取当前皮肤类型
        /// </summary>
        /// <returns>皮肤名字</returns>
        internal static string GetThemeType()
        {
            // Returns the stored last theme name as it is. GetThemeTypes, by contrast, maps the
            // same name through Theme.Strings to its display text.
            return Theme.LastThemeName;
        }

        /// <summary>
        /// 获得运行到cbas对应的状态
        /// </summary>
        /// <param name="directionKey"></param>
        /// <returns></returns>
        private static string GetStatus(Dictionary<string, string> directionKey)
        {
            // Returns the directions whose buttons are not collapsed. For example, for the
            // quotation page, a collapsed value that contains "quotation_page_right_button" leaves
            // {左, 下}, and the method returns "左下".
            List<string> list = new List<string>();
            // The collapsed-button layout value is read once per call. Its contents are tested
            // with string.Contains below, so it is not parsed into separate items.
            string collapsed_button = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
            // Each entry maps a direction label to its button name. A direction is kept unless its
            // button name appears anywhere in the collapsed string.
            foreach (var kv in directionKey)
            {
                bool ret = true;
                // Substring match: any collapsed value that contains the button name counts,
                // wherever it appears and whatever the separators are.
                if (collapsed_button.Contains(kv.Value))
                {
                    ret = false;
                }
                if (ret)
                {
                    list.Add(kv.Key);
                }
            }
            // Intersect keeps the order of format_strings, the first sequence, so the output order
            // is always 上 左 右 下 whatever order the caller's dictionary has. Labels not in
            // format_strings are dropped.
            var result = format_strings.Intersect(list).ToList();
            var str = new StringBuilder();
            // The surviving labels are joined with no separator. When every button is collapsed
            // the result is "", not null.
            foreach (var s in result)
            {
                str.Append(s);
            }
            // One string per call. Each caller wraps it in a single yield, so the status yields
            // exactly one value.
            return str.ToString();
        }

        /// <summary>
        /// Iterator method: nothing here runs until the enumerator's first MoveNext. The layout is
        /// therefore read when the status is collected, not when the Get_Page_Status_Func list is
        /// built. Only the right button is checked.
        /// </summary>
        internal static IEnumerator<string> GetFavoriteStatus()
        {
            // Yields one value built from the favourites button. When that button appears in the
            // collapsed value, the yield is "".
            yield return GetStatus(new Dictionary<string, string>
            {
                { "右","favourite_page_button" },
            });
        }

        /// <summary>
        /// Iterator over the quotation page's three buttons, left, right and bottom, evaluated only
        /// when enumerated. An example trace is at GetStatus.
        /// </summary>
        internal static IEnumerator<string> GetQuotationStatus()
        {
            // With none of the three buttons collapsed, this yields "左右下", the format_strings
            // order with 上 missing.
            yield return GetStatus(new Dictionary<string, string>
            {
                { "左","quotation_page_left_button" },
                { "右","quotation_page_right_button"},
                { "下","quotation_page_bottom_button" },
            });
        }

        /// <summary>
        /// Uses the same favourite_page_button key as GetFavoriteStatus, so the two report the same
        /// value whenever both are enumerated against the same layout.
        /// </summary>
        internal static IEnumerator<string> GetChinamarketStatus()
        {
            yield return GetStatus(new Dictionary<string, string>
            {
                { "右","favourite_page_button" },
            });
        }

        /// <summary>
        /// Yields one string built from the tab page definitions. Each module's name goes to the
        /// shared StringBuilder extension, together with the count and "-" as the separator
        /// argument.
        /// </summary>
        internal static IEnumerator<string> GetRightBottomStatus()
        {
            // The definitions are fetched when the enumerator first advances. A list change
            // between building the status table and enumerating it is therefore seen here.
            List<moduleinfo> result = tape_custom_manager.current.get_tab_page_definition();
            StringBuilder builder = new StringBuilder();
            builder.GetStringStartEndTrim(result.Select(it => it.ModuleName).GetEnumerator(),
                result.Count, "-");
            // Exactly one value is yielded per enumeration, whatever the number of modules.
            yield return builder.ToString();
        }

        /// <summary>
        /// 左侧栏收缩按钮状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetQuotationPageLeftFoldBtnStatus()
        {
            // Only the exact, case-sensitive string "true" counts as folded. Any other setting, an
            // empty one included, reports 展开.
            string state = personal_center.instance.GetValue("function_set/quotation_page/left_fold_btn");
            var result = state == "true" ? "收起" : "展开";
            yield return result;
        }

        /// <summary>
        /// Counts the candle indices in the SHSZ layout. For example, "MA,MACD," splits into three
        /// parts, the empty part is removed, and the method yields "2".
        /// </summary>
        internal static IEnumerator<string> GetHsCandleSeriesCount()
        {
            // Split on commas and filter out empty parts, so a trailing or doubled comma is not
            // counted as an index.
            var indices = personal_center.instance.GetLayoutValue("SHSZ", "candle_index").Split(',').Where(it => string.IsNullOrEmpty(it) == false);
            yield return indices.Count().ToString();
        }

        internal static IEnumerator<string> GetMiniAppStatus()
        {
            // Sentinel yielded when the mini app window is not both loaded and visible.
            string mini_status = "-1";
            // Both flags must hold. A window that is loaded but hidden reports "-1", the same as
            // one that was never loaded.
            if (MiniApp.AppWindow.IsLoaded && MiniApp.AppWindow.IsVisible)
            {
                // IsMiniAppNarrow is a public static flag set by other code. It picks between the
                // two visible states, "上" when narrow and "上下" otherwise.
                if (IsMiniAppNarrow)
                    yield return "上";
                else
                    yield return "上下";
            }
            else
            {
                yield return mini_status;
            }
        }

        /// <summary>
        /// Yields one string that joins the favourites header field names, with "+" as the
        /// separator argument. The matching list entry sends it as a key value under the key 表头项状态.
        /// </summary>
        internal static IEnumerator<string> GetSelfstockHeaderItemsStatus()
        {
            // The item count passed below is taken from this same fetched list, so it matches the
            // sequence being joined.
            var items = list_head_scheme_manager.instance.GetFavouriteUsedDefs();
            var builder = new StringBuilder();
            builder.GetStringStartEndTrim(items.Select(it => it.FieldName).GetEnumerator(), items.Count, "+");
            yield return builder.ToString();
        }

        /// <summary>
        /// Yields the system default header fields for the default grid type, joined with "+". A
        /// null definition list yields "" and ends early, so the join below never touches null.
        /// </summary>
        internal static IEnumerator<string> GetQuoteHeaderItemsStatus()
        {
            var item_defs = list_head_scheme_manager.instance.GetItemsSystemDefs(GridBoardTypes.default_type);
            if (item_defs == null)
            {
                // An empty value is yielded, not nothing, so this status still reports a value
                // when no definitions exist.
                yield return "";
                // yield break stops the iterator. Without it, the code below would dereference the
                // null item_defs.
                yield break;
            }
            var builder = new StringBuilder();
            builder.GetStringStartEndTrim(item_defs.Select(it => it.FieldName).GetEnumerator(), item_defs.Count, "+");
            yield return builder.ToString();
        }

        /// <summary>
        /// Yields one value per strategy block, in list order. Its table entry is the one with a
        /// {0} placeholder in statusNameFormat and send_as_keyvalue set.
        /// </summary>
        internal static IEnumerator<string> GetStrategyStatus()
        {
            List<BlockStockSubItem> result = BlockStockManager.current.GetStragyBlockList();
            // An empty block list yields nothing. The list is fetched when enumeration starts, not
            // when the table is built.
            foreach (BlockStockSubItem item in result)
            {
                yield return item.name;
            }
        }

        internal static IEnumerator<string> GetNotificationSetttings()
        {
            // The order here fixes the numbers reported below: the first type is 1 and the fifth
            // is 5.
            List<int> typelist = new List<int>();
            typelist.Add(NotificationTypes.WeldalioPush);
            typelist.Add(NotificationTypes.MustRead);
            typelist.Add(NotificationTypes.RealtimeAnalysis);
            typelist.Add(NotificationTypes.SelfStockInfo);
            typelist.Add(NotificationTypes.TradeChance);
            StringBuilder subscripResult = new StringBuilder("消息订阅_");
            StringBuilder popupWindow = new StringBuilder("弹窗提醒_");

            // count is the 1-based position of the type, and it increases once per type whichever
            // flags are set. For example, if only types 1 and 3 are subscribed, the first output
            // is "消息订阅_13".
            int count = 1;
            foreach (int type in typelist)
            {
                // The subscription flag and the popup flag are read separately, so a type can
                // appear in one output and not the other.
                if (NotificationSetManger.Current.GetValue(type, "Subscrip"))
                {
                    subscripResult.Append(count);
                }
                if (NotificationSetManger.Current.GetValue(type, "popuWindow"))
                {
                    popupWindow.Append(count);
                }
                // count advances even when neither flag is set, so each number keeps its position.
                count++;
            }
            // Two values are yielded, subscriptions first and popups second. Each keeps its prefix
            // even when no digits follow, for example "弹窗提醒_".
            yield return subscripResult.ToString();
            yield return popupWindow.ToString();
        }

        internal static IEnumerator<string> GetHSindex()
        {
            // Reads the public static table_Item_Location at enumeration time. A null value yields
            // just "_盘口".
            yield return BratenorData.table_Item_Location + "_盘口";
        }

        /// <summary>
        /// 获取弹幕状态
        /// </summary>
        /// <returns>弹幕状态</returns>
        internal static IEnumerator<string> GetDanmuStatus()
        {
            // Only the exact upper-case "TRUE" reports 开启. This lookup differs from the lower-case
            // "true" checks used by the other settings in this class.
            string status = personal_center.instance.GetValue("danmaku/is_open") == "TRUE" ? "开启" : "关闭";
            yield return status;
        }

        /// <summary>
        /// 获取简F10状态
        /// </summary>
        /// <returns>简F10状态</returns>
        internal static IEnumerator<string> GetSimpleF10Status()
        {
            // Exact, case-sensitive match on "true". Any other value, "True" included, reports 关闭.
            string status = personal_center.instance.GetValue("function_set/information/simple_F10") == "true" ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetBigTradeWaringStatus()
        {
            // Reads the full-market push switch from the singleton when enumerated.
            string status = BigTradeWaring_instance.get_instance().IsOpenBigTradePush
                          ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetBigTradeStatus()
        {
            // Reads the unusual-big-trade switch, a different flag from the one
            // GetBigTradeWaringStatus reads, and maps true to 开启.
            string status = BigTradeWaring_instance.get_instance().IsOpenUnusualBigTrade == true ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetTrendAveLineStatus()
        {
            // Reads the same AverageLine.IsEnabled flag as GetAverageLineStatus. The two entries
            // report under different status paths.
            string status = ChartConfig.Instance.ChartOperation.AverageLine.IsEnabled == true ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetFavoritePageWidgetCount()
        {
            // Counts the docked contents registered under "Favorite" in the pool center at
            // enumeration time, and yields the number as text.
            var count = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>()
                .ContentCount("Favorite");
            yield return count.ToString();
        }

        internal static IEnumerator<string> GetTrendKLineStatus()
        {
            // Reports only whether overlay indicators are checked. Whether they are visible is
            // handled by GetTrendKLineVisibleStatus.
            string status = OverIndicatorConfig.Instance.OverIndicatorChecked == true ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetTrendKLineVisibleStatus()
        {
            // Defaults to 隐藏 so that an unchecked overlay always reports hidden, whatever its
            // visible flag holds.
            var status = "隐藏";
            if (OverIndicatorConfig.Instance.OverIndicatorChecked == true)
            {
                // The visible flag is consulted only when the overlay is checked.
                status = OverIndicatorConfig.Instance.OverIndicatorVisible == true ? "显示" : "隐藏";
            }
            yield return status;
        }

        internal static IEnumerator<string> GetAiTopBottomStatus()
        {
            // Substring test on the trend index layout value. Any value that contains the
            // indicator name reports 打开.
            yield return personal_center.instance.GetValue("layout_set/layout_btn_state/SHSZ/trend_index").Contains("AI分时顶底") ? "打开" : "关闭";
        }

        internal static IEnumerator<string> GetMainCapitalStatus()
        {
            // Substring test on the SHSZ candle_index layout value, the same value
            // GetHsCandleSeriesCount splits and counts.
            bool status = personal_center.instance.GetLayoutValue(Weldalio.Core.QuotationLayoutKeys.SHSZ, "candle_index").Contains("主力密码");
            yield return status ? "打开" : "关闭";
        }

        internal static IEnumerator<string> GetMagicWaveStatus()
        {
            // Same candle_index substring test as GetMainCapitalStatus, here for a different
            // indicator name.
            bool status = personal_center.instance.GetLayoutValue(Weldalio.Core.QuotationLayoutKeys.SHSZ, "candle_index").Contains("神奇电波");
            yield return status ? "打开" : "关闭";
        }

        internal static IEnumerator<string> GetListSettingIncreaseStatus()
        {
            // Reads the rise highlight switch. The speed and volume ratio getters below read
            // sibling items of the same ListOperation.
            yield return Weldalio.Sdk.Config.SystemConfig.Instance.ListOperation.RiseListOperationItem.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetListSettingIncreaseSpeedStatus()
        {
            // Reads the rise-speed highlight item of the same ListOperation.
            yield return Weldalio.Sdk.Config.SystemConfig.Instance.ListOperation.RiseSpeedListOperationItem.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetListSettingVolumeRatioStatus()
        {
            // Reads the volume-ratio highlight item of the same ListOperation.
            yield return Weldalio.Sdk.Config.SystemConfig.Instance.ListOperation.VolumeRatioListOperationItem.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetUseHsL2Login()
        {
            // The == true form means any value other than true reports 关闭.
            yield return LocalSystemConfig.Current.LocalBaseSet.UseHSL2PermissionOnThisDevice == true ? "打开" : "关闭";
        }

        /// <summary>
        /// 指标伸缩按钮状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetIndicatorScalableSelected()
        {
            // IsCombinationSelected is a public static property with no initializer, so it reads
            // false, and this yields 常用指标, until something sets it.
            if (IsCombinationSelected)
            {
                yield return "组合指标";
            }
            else
            {
                yield return "常用指标";
            }
        }

        internal static IEnumerator<string> GetJiheStatus()
        {
            // Maps the auction display type to text. A value outside the three cases yields
            // nothing, so the enumeration is empty.
            switch (Weldalio.Sdk.Config.ChartConfig.Instance.ChartOperation.BeforeAuctionType)
            {
                case AuctionType.Auto:
                    yield return "智能开启";
                    break;
                case AuctionType.Visable:
                    yield return "始终显示";
                    break;
                case AuctionType.Hidden:
                    yield return "始终隐藏";
                    break;
                default:
                    break;
            }
        }

        internal static IEnumerator<string> GetGujiaStatus()
        {
            var kcb_action = personal_center.instance.GetValue("function_set/information/show_kcb_action");
            // Compares raw strings, and the comparison is case-sensitive. A value other than auto,
            // true or false yields nothing.
            switch (kcb_action)
            {
                case "auto":
                    yield return "智能开启";
                    break;
                case "true":
                    yield return "始终显示";
                    break;
                case "false":
                    yield return "始终隐藏";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 软渲染状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetSoftLinkInfo()
        {
            // WPF's process-wide render mode. Default reports 未开启 and SoftwareOnly reports 开启.
            switch (RenderOptions.ProcessRenderMode)
            {
                case RenderMode.Default:
                    yield return "未开启";
                    break;
                case RenderMode.SoftwareOnly:
                    yield return "开启";
                    break;
                default:
                    // Any other mode yields "", so a value is always produced here, unlike the
                    // switches that yield nothing on an unmatched case.
                    yield return string.Empty;
                    break;
            }
        }

        /// <summary>
        /// 获取分辨率
        /// </summary>
        internal static IEnumerator<string> GetSystemResolutionInfo()
        {
            // Yields one string with the DPI scale formatted in the current culture. "_" is passed
            // as the joiner argument to the resolution helper.
            yield return string.Format("DPI_{0}_Resolution_{1}",
                Weldalio.Util.OS.dpi_scale, AppHelpers.GetCurrentResolution("_"));
        }

        /// <summary>
        /// 获取简版K线或最小时点击的是哪个周期
        /// </summary>
        internal static IEnumerator<string> GetLightChartStatus()
        {
            // The stored value is expected to be an index into the period list below.
            string light_chart_group = Weldalio.Sdk.personal_center.instance.GetLayoutValue(QuotationLayoutKeys.@global, "light_chart_group_global");
            // Null, blank and the literal "bad_value" all fall back to 日线.
            if (string.IsNullOrEmpty(light_chart_group)
                || string.IsNullOrWhiteSpace(light_chart_group)
                || light_chart_group.Equals("bad_value")
                )
            {
                yield return "日线";
            }
            else
            {
                // The list's order fixes the meaning of each stored index: 0 is trend, 1 is day,
                // and the last entry, 11, is the custom Period built here.
                List<Period> light_chart_periodes = new List<Period>
                    {
                        Periods.trend,
                        Periods.day,
                        Periods.week,
                        Periods.month,
                        Periods.season,
                        Periods.year,
                        Periods.one_min,
                        Periods.five_min,
                        Periods.fifteen_min,
                        Periods.thirty_min,
                        Periods.sixty_min,
                        new Period(12408, "120分")
                    };
                // A stored "0" yields Periods.trend's ToString text. A non-numeric value throws
                // FormatException, and a number outside 0 to 11 throws
                // ArgumentOutOfRangeException, when the enumerator advances.
                yield return light_chart_periodes[Convert.ToInt32(light_chart_group)].ToString();
            }
        }

        internal static IEnumerator<string> GetLeftSideBarTableInfo() 
        {
            // The setting is compared after ToLower, so "True" and "TRUE" both report 开. This
            // method throws if GetValue returns null.
            var l = personal_center.instance.GetValue("LeftSideBar/EnableTable");
            if (l.ToLower() == "true")
            {
                yield return "开";
            }
            else
            {
                yield return "关";
            }
        }

        internal static IEnumerator<string> GetLeftSideBarQuotationPageInfo()
        {
            // Same case-insensitive test as the table side bar, on the quotation-page key.
            var l = personal_center.instance.GetValue("LeftSideBar/EnableQuotation");
            if (l.ToLower() == "true")
            {
                yield return "开";
            }
            else
            {
                yield return "关";
            }
        }

        internal static IEnumerator<string> GetLeftSideBarExpandInfo() 
        {
            // Same case-insensitive test, on the expand key.
            var l = personal_center.instance.GetValue("LeftSideBar/EnableExpand");
            if (l.ToLower() == "true")
            {
                yield return "开";
            }
            else
            {
                yield return "关";
            }
        }

        internal static IEnumerator<string> GetThemeTypes()
        {
            // Maps the last theme name through Theme.Strings to the text that is yielded.
            yield return Theme.Strings[Theme.LastThemeName];
        }

        internal static IEnumerator<string> GetThemeMode()
        {
            // Two mode strings are matched exactly. Any other value, including an empty one, falls
            // through to the last label.
            var mode = Weldalio.Sdk.Config.SystemConfig.Instance.BaseSet.RaiseFallMode;
            if (mode == "ColorRedRiseGreenFallMode")
            {
                yield return "红涨绿跌";
            }
            else if (mode == "ColorGreenRiseRedFallMode")
            {
                yield return "绿涨红跌";
            }
            else
            {
                // Catch-all branch: every mode except the two named ones reports 黄涨蓝跌.
                yield return "黄涨蓝跌";
            }
        }

        internal static IEnumerator<string> GetCmOpen()
        {
            // Reads the chip distribution open flag from the manager's singleton at enumeration
            // time.
            bool is_open = ChipsParamManger.GetInstance().IsOpen;
            string status = is_open ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetTrendBTSpointStatus()
        { 
            // Reads the trend buy/sell point trade mark flag.
            yield return ChartConfig.Instance.TradeOperation.TrendBTSPoint.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetTrendPositionStatus()
        { 
            // Reads the trend position cost line flag.
            yield return ChartConfig.Instance.TradeOperation.TrendPositionLine.IsEnabled ? "开启" : "关闭";

        }

        internal static IEnumerator<string> GetTrendConditionStatus()
        {
            // Reads the trend condition order line flag.
            yield return ChartConfig.Instance.TradeOperation.TrendConditionOrderLine.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetTrendEndalriVoStatus()
        {
           // Reads whether the trend order line is enabled.
           yield return ChartConfig.Instance.TradeOperation.TrendEndalriVo.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetTrendEndalriVoIsLock()
        {
           // Reports the lock state of the trend order line as 锁住 or 解锁.
           yield return ChartConfig.Instance.TradeOperation.TrendEndalriVo.IsLock ? "锁住" : "解锁";
        }

        internal static IEnumerator<string> GetTrendConditionIsLock()
        {
            // Reads the same TrendEndalriVo.IsLock flag as the getter above, with 锁定 as its locked
            // label. The table registers this method under two status paths.
            yield return ChartConfig.Instance.TradeOperation.TrendEndalriVo.IsLock ? "锁定" : "解锁";
        }

        internal static IEnumerator<string> GetTrendEndalriVoShowNumberAccount()
        {
            // UintTenThousand true reports 显示数量, and false reports 显示金额.
            yield return ChartConfig.Instance.TradeOperation.TrendEndalriVo.UintTenThousand ? "显示数量" : "显示金额";
        }

        internal static IEnumerator<string> GetCandleBTSpointStatus()
        {
            // Reads the candle buy/sell point flag, the K-line counterpart of
            // GetTrendBTSpointStatus.
            yield return ChartConfig.Instance.TradeOperation.CandleBTSPoint.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetCandlePositionStatus()
        { 
             // Reads the candle position cost line flag.
             yield return ChartConfig.Instance.TradeOperation.CandlePositionLine.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetCandleConditionStatus()
        {
            // Reads the candle condition order line flag.
            yield return ChartConfig.Instance.TradeOperation.CandleConditionOrderLine.IsEnabled ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetRealTimeValuationLineStatus()
        {
            string showKey = personal_center.instance.GetValue("function_set/information/show_valuation_line_trend");
            // "bad_value" is treated the same as "true", so that value also reports 打开.
            bool isOpen = showKey == "true" || showKey == "bad_value" ? true : false;
            yield return isOpen ? "打开" : "关闭";
        }

        internal static IEnumerator<string> GetUnderlyingStockLineStatus()
        {
            string showKey = personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend");
            // Same rule as the valuation line: "true" or "bad_value" reports 打开, and anything else
            // reports 关闭.
            yield return showKey == "true" || showKey == "bad_value" ? "打开" : "关闭";
        }

        internal static IEnumerator<string> GetBidAskCount() 
        {
            // Only the counts "5", "10" and "500" are mapped. Any other value yields nothing.
            var count = personal_center.instance.GetValue("basic_set/Keyboard/Count");
            switch (count) 
            {
                case "5":
                    yield return "5档";
                    break;
                case "10":
                    yield return "10档";
                    break;
                case "500":
                    yield return "全速";
                    break;
            }
        }

        internal static IEnumerator<string> GetTrendPriceCageStatus()
        {
            // Three-way choice: AlwaysShow and Auto each get their own resource text, and every
            // other type uses the hide resource.
            if (Weldalio.Sdk.Config.ChartConfig.Instance.TradeOperation.showPriceCageType == Weldalio.Sdk.Config.ShowPriceCageType.AlwaysShow)
            {
                // The text comes from a resource lookup, so the reported value follows whatever
                // that resource holds.
                yield return Helpers.GetSpecialResourceValue("Charting.AcutionShow");
            }
            else if (Weldalio.Sdk.Config.ChartConfig.Instance.TradeOperation.showPriceCageType == Weldalio.Sdk.Config.ShowPriceCageType.Auto)
            {
                yield return Helpers.GetSpecialResourceValue("Charting.TradePriceCageAutoHide");
            }
            else
            {
                yield return Helpers.GetSpecialResourceValue("Charting.AcutionHide");
            }
        }

        internal static IEnumerator<string> GetCourierState() 
        {
            // An exact "true" reports 打开. A missing or differently cased value reports 关闭.
            string state = personal_center.instance.GetValue("function_set/information/show_garvitia_courier");
            if (state == "true")
            {
                yield return "打开";
            }
            else 
            {
                yield return "关闭";
            }
        }

        //取盯盘助手左侧菜单选中状态值    状态分别对应：0：默认；1：分时；2：60日；3：行业；4：ttm；5：主力
        internal static IEnumerator<string> GetLeftItemStatus() 
        {
            // Reads the per-user XML file under the application base directory: users, then the
            // current user name, then SpecialAttentionSecuritiesConfig.xml.
            XmlDocument doc = new XmlDocument();
            // Starts as "", so a load or read failure leaves a value that matches no case and
            // yields nothing.
            String str = "";
            try
            {
                doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "SpecialAttentionSecuritiesConfig.xml"));
                // ?. covers only a missing CheckState node. A missing state attribute throws
                // NullReferenceException, which the empty catch absorbs, leaving str as "".
                str = doc.SelectSingleNode("//CheckState")?.Attributes["state"].Value.ToString();
            }
            catch (Exception) { }
            // Values outside 0 to 5, and a failed read, yield nothing.
            switch (str)
            {
                case "0":
                    yield return "默认";
                    break;
                case "1":
                    yield return "分时";
                    break;
                case "2":
                    yield return "60日";
                    break;
                case "3":
                    yield return "行业";
                    break;
                case "4":
                    yield return "ttm";
                    break;
                case "5":
                    yield return "主力";
                    break;
                default:
                    break;
            }            
        }

        /// <summary>
        /// 获取买卖点状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetBTSStatus()
        {
            // Only an exact "true" from the function manager reports 开启.
            string status = WeldalioFunctionManager.instance.GetValue("IsBTSShow") == "true" ? "开启" : "关闭";
            yield return status;
        }

        /// <summary>
        /// 获取快讯状态
        /// </summary>
        /// <returns>快讯状态</returns>
        internal static IEnumerator<string> GetFlashNews()
        {
            // FlashNewsOpen is an internal static flag, false until something sets it, so this
            // reports 关闭 by default.
            string status = FlashNewsOpen == true ? "开启" : "关闭";
            yield return status;
        }

        internal static IEnumerator<string> GetCrossLineStatus()
        {
            // Reads whether the left mouse button controls showing and hiding of the crosshairs.
            yield return ChartConfig.Instance.ChartOperation.MouseLeftControlCrosshairsShowOrHide ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetTrendLineDrawShadowStatus()
        {
            // Reads the trend line shadow flag.
            yield return ChartConfig.Instance.ChartOperation.TrendLine.DrawShadow == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetAverageLineStatus()
        {
            // Reads AverageLine.IsEnabled, the same flag as GetTrendAveLineStatus.
            yield return ChartConfig.Instance.ChartOperation.AverageLine.IsEnabled == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetLimitCandleUpStatus()
        {
            // Reads the limit-up candle colour flag.
            yield return ChartConfig.Instance.ChartOperation.CandleLineParameter.LimitCandleUp.IsEnabled == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetLimitCandleDownStatus()
        {
            // Reads the limit-down candle colour flag.
            yield return ChartConfig.Instance.ChartOperation.CandleLineParameter.LimitCandleDown.IsEnabled == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetFloatWindowTypeStatus()
        {
            // Only StaticWindow and DragWindow are mapped. Any other value yields nothing.
            switch (ChartConfig.Instance.ChartOperation.FloatWindowType)
            {
                case FloatWindowType.StaticWindow:
                    yield return "常规";
                    break;
                case FloatWindowType.DragWindow:
                    yield return "手动";
                    break;
            }
        }

        internal static IEnumerator<string> GetMutilPeriodReticleLink()
        {
            // Each multi-period getter reads one independent flag from the same config singleton.
            yield return MutilPeriodLinkConfig.Instance.ReticleLink == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetMutilPeriodDatePointLink()
        {
            // Reads the date-point link flag.
            yield return MutilPeriodLinkConfig.Instance.DatePointLink == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetMutilPeriodDateRangeLink()
        {
            // Reads the date-range link flag.
            yield return MutilPeriodLinkConfig.Instance.DateRangeLink == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetMutilPeriodIndicatorLink()
        {
            // Reads the indicator link flag.
            yield return MutilPeriodLinkConfig.Instance.IndicatorLink == true ? "开启" : "关闭";
        }

        internal static IEnumerator<string> GetWatchAssistVoiceState() 
        {
            // The sound config can be null, and then nothing is yielded.
            var soundCfg = WatchAssistService.Instance.GetManager().GetSoundConfig();
            if (soundCfg != null) 
            {
                // SoundMode is compared as an int. Each enum member is cast to match the stored
                // integer, and an unmapped integer yields nothing.
                switch (soundCfg.SoundMode) 
                {
                    case (int)SoundMode.Close:
                        yield return "关闭";
                        break;
                    case (int)SoundMode.Remind:
                        yield return "提示";
                        break;
                    case (int)SoundMode.Spread:
                        yield return "播报";
                        break;
                }
            }
        }

        internal static IEnumerator<string> GetZoomTrendAndCandleStatus()
        {
            // Only plain wheel and Ctrl+wheel are mapped. Other settings yield nothing.
            switch (ChartConfig.Instance.ChartOperation.ZoomTrendAndCandle)
            {
                case Weldalio.Sdk.Config.ChartMouseWheelType.MouseWheel:
                    yield return "滚轮缩放";
                    break;
                case Weldalio.Sdk.Config.ChartMouseWheelType.CtrlMouseWheel:
                    yield return "ctrl滚轮缩放";
                    break;
            }
        }

        internal static IEnumerator<string> GetCandleGapTypeStatus()
        {
            // The gap type is cast to int and used as a count. For example, 3 yields "3个缺口", and 0
            // yields 隐藏缺口.
            int candeGap = (int)ChartConfig.Instance.ChartOperation.CandleGapType;
            yield return candeGap == 0 ? "隐藏缺口" : string.Format("{0}个缺口", candeGap);
        }

        internal static IEnumerator<string> GetBlockManagerPositionTabStatus()
        {
            // GetBoolValue is given true as its second argument, the default for this key. The
            // result is reported as 显示 or 隐藏.
            string status = personal_center.instance.GetBoolValue("blocks/showmyposition", true) == true ? "显示" : "隐藏";
            yield return status;
        }

        internal static IEnumerator<string> GetBlockManagerHighlightPositionStatus()
        {
            // Same GetBoolValue call with true as the second argument, on the highlight key. The
            // result is reported as 开启 or 关闭.
            string status = personal_center.instance.GetBoolValue("blocks/highlightposition", true) == true ? "开启" : "关闭";
            yield return status;
        }

        /// <summary>
        /// 沪深列表自定义编辑页状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetChinaMarketCustomEditPageStatus()
        {
            // The layout stores the expand flag as text.
            var expand = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "level1_right_bar_expand");
            bool expand_bool = false;
            // TryParse accepts "true" and "false" in any case. A value it cannot parse leaves
            // expand_bool false, which reports 单列.
            bool.TryParse(expand, out expand_bool);
            var status = expand_bool ? "多列" : "单列";
            yield return status;
        }
       
        /// <summary>
        /// Encodes a key event as "[ctrl,shift,alt,vk]". For example, Ctrl+A gives "[1,0,0,65]":
        /// the two modifiers that are not pressed give 0, and the Win32 virtual key for A is 65.
        /// </summary>
        private static string GetKeyInfo(BratenorKeyInput bratenorKeyInput)
        {
            var append = new StringBuilder();
            append.Append('[');
            // Convert.ToInt32 turns a bool into 1 or 0, so each modifier is one digit.
            append.Append(Convert.ToInt32(bratenorKeyInput.Ctrl_press));
            append.Append(',');
            append.Append(Convert.ToInt32(bratenorKeyInput.Shift_press));
            append.Append(',');
            append.Append(Convert.ToInt32(bratenorKeyInput.Alt_press));
            append.Append(',');
            // The WPF Key is turned into its Win32 virtual-key code, so the number does not depend
            // on the WPF enum's own numbering.
            append.Append(KeyInterop.VirtualKeyFromKey(bratenorKeyInput.Key_value));
            append.Append(']');
            return append.ToString();
        }

        /// <summary>
        /// Encodes a mouse event as "[left,roll,right]". For example, a double-click with a
        /// downward roll and no right click gives "[2,-1,0]".
        /// </summary>
        private static string GetMouseInfo(BratenorMouseInput bratenorMouseInput)
        {
            var append = new StringBuilder();
            append.Append('[');
            // The left slot maps click to 1, double-click to 2, c_roll to 3 and hover to 4. Every
            // other value gives 0.
            switch (bratenorMouseInput.Left_value)
            {
                case BratenorUserInput.click:
                    append.Append(1);
                    break;
                case BratenorUserInput.d_click:
                    append.Append(2);
                    break;
                case BratenorUserInput.c_roll:
                    append.Append(3);
                    break;
                case BratenorUserInput.hover:
                    append.Append(4);
                    break;
                default:
                    append.Append(0);
                    break;
            }
            append.Append(',');
            // The roll slot is signed: up is 1, down is -1, and anything else is 0.
            switch (bratenorMouseInput.Roll_value)
            {
                case BratenorUserInput.up_roll:
                    append.Append(1);
                    break;
                case BratenorUserInput.down_roll:
                    append.Append(-1);
                    break;
                default:
                    append.Append(0);
                    break;
            }
            append.Append(',');
            // The right slot only tells click from anything else, so a right double-click is
            // written as 0.
            if (bratenorMouseInput.Right_value == BratenorUserInput.click)
            {
                append.Append(1);
            }
            else
            {
                append.Append(0);
            }
            append.Append(']');
            return append.ToString();
        }

        /// <summary>
        /// 添加用户Id
        /// </summary>
        /// <returns></returns>
        internal static string GetUserId()
        {
            // Null-conditional access returns "" when there is no token or no info. A token whose
            // UserID is null also gives "".
            return (NewProtocol.CurrentToken?.Info)?.UserID ?? string.Empty;
        }

        /// <summary>
        /// 添加全局状态埋点
        /// </summary>
        /// <param name="statuse"></param>
        public static void RegistGlobalStatus(GlobalStatus statuse)
        {
            // Appends with no duplicate check. Registering the same GlobalStatus twice makes it
            // appear twice in the new-rules list.
            GetPageStatusFuncNewRules.Add(statuse);
        }

        /// <summary>
        /// 添加计算行情中带钱数据的函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="showMoney"></param>
        public static void AddShowMoney(string name, bool showMoney)
        {
            // Indexer assignment adds a new name or overwrites the flag of an existing one, so
            // repeated calls never throw.
            TRADEDETAIL_SHOWMONEY[name] = showMoney;
        }

        /// <summary>
        /// 移除计算行情中带钱数据的函数
        /// </summary>
        /// <param name="name"></param>
        public static void RemoveShowMoney(string name)
        {
            // Removing a name that is not present does nothing.
            TRADEDETAIL_SHOWMONEY.Remove(name);
        }

        /// <summary>
        /// Joins the given fields into one tab-separated line sorted by UUID, whatever the order of
        /// the list passed in. For example, UUIDs 3, 1, 2 with values c, a, b give "a\tb\tc". The
        /// values are whatever ConvertToStatic last wrote.
        /// </summary>
        public static StringBuilder Get_Data(List<BratenorField> fields)
        {
            // A new builder is returned each call. The caller owns it and can append more before
            // converting it to a string.
            var string_builder = new StringBuilder();
            int i = 0;
            int count = fields.Count;
            // 根据更新后得唯一编号排序
            foreach (var field in fields.OrderBy(it => it.UUID))
            {
                // A null Value appends nothing but still takes its slot, so the tab count stays
                // the same.
                string_builder.Append(field.Value);
                // Tabs go between fields only. The last field gets none, and an empty list gives
                // an empty builder.
                if (i < count - 1)
                {
                    string_builder.Append("\t");
                }
                i++;
            }
            return string_builder;
        }

        /// <summary>
        /// cbas处理后发出的
        /// </summary>
        /// <param name="model"></param>
        internal static BratenorModel DealWithLazyFields(BratenorModel model)
        {
            // Only a key whose UUID is 8 is applied, and its function's result is stored in
            // model.UserId. Any other key is skipped. The function runs at this moment, so the
            // value reflects the token as it is now.
            foreach (var pair in LaziliyGetFunc)
            {
                if (pair.Key.UUID == 8)
                {
                    model.UserId = pair.Value();
                }
                else
                {
                    continue;
                }
            }
            // Returns the same model instance it was given, now changed, so callers may ignore the
            // return value.
            return model;
        }

        //启动界面主窗体传过来路径，将会返回路径对应的中文
        internal static string PageToDisplay(List<string> path)
        {
            // Returns the display name of the first path element, or "" when that key is not in
            // PathNodes.
            string result = string.Empty;
            // path[0] throws ArgumentOutOfRangeException for an empty list, so callers must pass
            // at least one element.
            string page = path[0];
            Info page_info;
            // TryGetValue avoids throwing for unknown pages, unlike the indexer used in
            // Is_Module_In_Current_Page.
            if (PathNodes.TryGetValue(page, out page_info))
            {
                result = page_info.DisplayName;
            }
            return result;
        }

        internal static void ConvertToStatic(BratenorModel model, bool is_new_bratenor_rule = false)
        {
            // Every conversion writes into the shared static BratenorFields values, so the result of
            // one model is valid only until the next call. Fields that the current rule does not
            // write keep whatever an earlier call left in them. For example, the old rule leaves
            // Key_Input and Mouse_Input untouched.
            BratenorFields.Op_No.Value = model.No.ToString();
            // The model's time is written with ToString, so its text depends on the type of OpTime
            // and on the current culture.
            BratenorFields.Op_Time.Value = model.OpTime.ToString();
            // The old rule writes device and input type codes. The new rule writes bracketed key
            // and mouse encodings instead. Each mode leaves the other mode's two fields as they
            // were.
            if (!is_new_bratenor_rule)
            {
                // GetValue throws KeyNotFoundException when the model's device has no entry in
                // Op_Type_Value.
                BratenorFields.Op_Type.Value = GetValue(Op_Type_Value, model.BratenorInputDevice);
                BratenorFields.Input_Type.Value = GetValue(Input_Type_Value, model.BratenorUserInput);
            }
            else
            {
                // The new rule encodes the key state as "[ctrl,shift,alt,vk]"; see GetKeyInfo for
                // an example.
                BratenorFields.Key_Input.Value = GetKeyInfo(model.BratenorKeyInput);
                BratenorFields.Mouse_Input.Value = GetMouseInfo(model.BratenorMouseInput);
            }

            // Burying_Type_Value holds action, status, show and None. Any other member throws
            // KeyNotFoundException here.
            BratenorFields.Burying_Type.Value = GetValue(Burying_Type_Value, model.BratenorBurying);
            BratenorFields.OS_Version.Value = model.OsVersion;
            // The mark is put in front of the version with no separator. For example, mark "m" and
            // version "1.2" give "m1.2".
            BratenorFields.Software_Version.Value = model.Mark + model.SoftWareVersion;
            BratenorFields.Theme_Type.Value = model.Theme;
            BratenorFields.User_ID.Value = model.UserId;
            // Code and market are written with ToString, so they follow the security's own text
            // form.
            BratenorFields.Security_Code.Value = model.Security.Code.ToString();
            BratenorFields.Security_Market.Value = model.Security.Market.ToString();
            BratenorFields.Qs_ID.Value = model.QsId;
            var action_str = new StringBuilder();
            if (is_new_bratenor_rule)
            {
                // Every path element is followed by "_". The trailing one is removed on the next
                // line, so Path must hold at least one element, or Remove(-1, 1) throws
                // ArgumentOutOfRangeException.
                model.Path.ForEach(it => action_str.Append(it + "_"));
                action_str.Remove(action_str.Length - 1, 1);
                // For a non-path event with two or more elements that is not a show event, the
                // last separator becomes a dot. For example, {"个股","图表","分时"} gives "个股_图表.分时".
                if (model.IsPath == false && model.Path.Count > 1 && model.BratenorBurying != BratenorBurying.show)
                {
                    action_str[action_str.ToString().LastIndexOf('_')] = '.';
                }
            }
            else
            {
                // The old rule uses the display name of the first element, followed by a dot,
                // followed by the remaining elements.
                var path_without_first = model.Path.Skip(1).ToList();
                var result = PageToDisplay(model.Path);
                action_str.Append(result);
                action_str.Append(".");
                // A path event with no deeper levels gets "pageshow" as its only remainder, so the
                // name is not just the page name and a dot.
                if (model.IsPath && path_without_first.Count == 0)
                {
                    path_without_first.Add("pageshow");
                }
                // The remaining elements go to the shared StringBuilder extension with "_" as the
                // separator. The last argument is true only for action events.
                action_str.GetStringStartEndTrim(path_without_first.GetEnumerator(), path_without_first.Count,
                    "_", model.BratenorBurying == BratenorBurying.action);
            }
            BratenorFields.Action_Name.Value = action_str.ToString();
            int count = 0;
            // When KeyValuePair is null, Extra_Fields is not written, and it keeps the previous
            // model's value.
            if (model.KeyValuePair != null)
            {
                var builder = new StringBuilder();
                foreach (var kv in model.KeyValuePair)
                {
                    // Commas go between pairs only. The new rule writes "a:1,b:2" and the old rule
                    // writes "a=1,b=2" for the same pairs.
                    if (count != 0) builder.Append(",");
                    builder.Append(kv.Key);
                    builder.Append(is_new_bratenor_rule ? ":" : "=");
                    builder.Append(kv.Value);
                    count++;
                }
                BratenorFields.Extra_Fields.Value = builder.ToString();
            }
            // Picks one of the two constants from the model's delegate flag, so this field is
            // rewritten on every call.
            BratenorFields.Is_Delegate.Value = model.IsDelegate ? BratenorFieldsValue.jarvis_mini_app_delegate : BratenorFieldsValue.normal;
            BratenorFields.Mark.Value = model.Mark;
        }

        #region 全局状态埋点相关

        /// <summary>
        /// 状态埋点的辅助类
        /// </summary>
        public class GlobalStatus
        {
            /// <summary>
            /// 状态对应的页面
            /// </summary>
            public string page { get; set; }

            /// <summary>
            /// 获取状态的函数，但他有可能 会出现一种状态，我们想拆成多个状态
            /// 那么必须要用到IEnumerable接口，这是基于以上考虑的.
            /// </summary>
            public Func<IEnumerator<string>> func { get; set; }

            /// <summary>
            /// 输出的名称
            /// </summary>
            public string statusName { get; set; }

            /// <summary>
            /// 如果是enumerator的形式，那么会要求，
            /// 输出结果的status将以列表的形式呈现
            /// </summary>
            public List<string> statusNameList { get; set; }

            /// <summary>
            /// 格式化名字，同时statusName也可以取来作为keyvalue的输出名
            /// </summary>
            public string statusNameFormat { get; set; }

            /// <summary>
            /// 状态函数的结果是keyvalue形式
            /// </summary>
            public bool send_as_keyvalue { get; set; }

            /// <summary>
            /// keyvalue的存储值
            /// </summary>
            public string key { get; set; }
        }


        #endregion

    }
}
