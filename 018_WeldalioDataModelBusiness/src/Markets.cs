#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
using System.Diagnostics.CodeAnalysis;
using Weldalio.Core;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// Holds the market codes used throughout the client. Each code is parsed once when the class
    /// is initialised, and the predicates in MarketTypeExtension compare against these instances.
    /// </summary>
    public sealed class Markets
    {
        #region
        /// <summary>
        /// This code is in IsDeafaultPage's list, so it opens the home page directly.
        /// </summary>
        public static readonly Market Special = Market.Parse("SPECIAL");
        /// <summary>
        /// 沪市A股
        /// </summary>
        public static readonly Market ShanghaiStockA = Market.Parse("USHA");
        /// <summary>
        /// 沪市B股
        /// </summary>
        public static readonly Market ShanghaiStockB = Market.Parse("USHB");
        /// <summary>
        /// 上证指数
        /// </summary>
        public static readonly Market ShanghaiIndex = Market.Parse("USHI");
        /// <summary>
        /// 沪基金
        /// </summary>
        public static readonly Market ShanghaiFund = Market.Parse("USHJ");
        /// <summary>
        /// 沪市风险警示板
        /// </summary>
        public static readonly Market ShanghaiRisk = Market.Parse("USHT");
        /// <summary>
        /// 深证综指
        /// </summary>
        public static readonly Market UZZI = Market.Parse("UZZI");
        /// <summary>
        /// 新三板精选层
        /// </summary>
        public static readonly Market USTM = Market.Parse("USTM");

        /// <summary>
        /// Paired with USTM in IsOneOfNewThreeOrBeiJing, HasConfigedMarket and IsProductFuturePro.
        /// </summary>
        public static readonly Market USTJ = Market.Parse("USTJ");
        /// <summary>
        /// 沪市CDR
        /// </summary>
        public static readonly Market ShanghaiCDR = Market.Parse("USHC");

        /// <summary>
        /// 深证CDR
        /// </summary>
        public static readonly Market ShenzhenCDR = Market.Parse("USZC");
        /// <summary>
        /// 沪A终止上市
        /// </summary>
        public static readonly Market StockOff = Market.Parse("USHP");
        /// <summary>
        /// 深综终止上市
        /// </summary>
        public static readonly Market QuitArrange = Market.Parse("USZP");
        /// <summary>
        /// 深证A股
        /// </summary>
        public static readonly Market ShenzhenStockA = Market.Parse("USZA");
        /// <summary>
        /// 深证B股
        /// </summary>
        public static readonly Market ShenzhenStockB = Market.Parse("USZB");
        /// <summary>
        /// 深证指数
        /// </summary>
        public static readonly Market ShenzhenIndex = Market.Parse("USZI");
        /// <summary>
        /// 深基金
        /// </summary>
        public static readonly Market ShenzhenFund = Market.Parse("USZJ");
        /// <summary>
        /// 沪深300
        /// </summary>
        public static readonly Market IndexFuture = Market.Parse("UIFF");
        /// <summary>
        /// 同花顺概念指数
        /// </summary>
        public static readonly Market JalsavanIndex = Market.Parse("URFI");
        
        /// <summary>
        /// 同花顺行业指数
        /// </summary>
        public static readonly Market JalsavanTreeIndustry = Market.Parse("URFA");
        /// <summary>
        /// 香港股
        /// </summary>
        public static readonly Market HongkongStock = Market.Parse("UHKM");
        /// <summary>
        /// 港股指数
        /// </summary>
        public static readonly Market HongkongIndex = Market.Parse("UHKI");
         /// <summary>
        /// 同花顺港股指数
        /// </summary>
        public static readonly Market HongkongJalsavanIndex = Market.Parse("UFIH");
        /// <summary>
        /// 港股通
        /// </summary>
        public static readonly Market HongkongStockG = Market.Parse("UHKG");
        /// <summary>
        /// 港基金
        /// </summary>
        public static readonly Market HongkongFund = Market.Parse("UHKT");
        /// <summary>
        /// 港权证
        /// </summary>
        public static readonly Market HongkongW = Market.Parse("UHKW");
        /// <summary>
        /// 港股暂没有
        /// </summary>
        public static readonly Market HongkongD = Market.Parse("UHKD");
        /// <summary>
        /// 港债券
        /// </summary>
        public static readonly Market HongkongB = Market.Parse("UHKB");
        /// <summary>
        /// 香港期货
        /// </summary>
        public static readonly Market HongKongFutures = Market.Parse("UHFI");
        /// <summary>
        /// 香港期货-指数类
        /// </summary>
        public static readonly Market HongKongFuturesIndex = Market.Parse("UHFF");
        /// <summary>
        /// 香港期货-股票类
        /// </summary>
        public static readonly Market HongKongFuturesStock = Market.Parse("UHFS");
        /// <summary>
        /// 香港期货-利率类
        /// </summary>
        public static readonly Market HongKongFuturesInterestRate = Market.Parse("UHFR");
        /// <summary>
        /// 香港期货-其他类
        /// </summary>
        public static readonly Market HongKongFuturesOtherMarket = Market.Parse("UHFZ");
        /// <summary>
        /// 美国纽交所
        /// </summary>
        public static readonly Market UsaUnyc = Market.Parse("UNYC");
        /// <summary>
        /// 美国交易所
        /// </summary>
        public static readonly Market UsaUnyi = Market.Parse("UNYI");
        /// <summary>
        /// 纽约证券交易所
        /// </summary>
        public static readonly Market UsaNyse = Market.Parse("UNYN");
        /// <summary>
        /// 美交所
        /// </summary>
        public static readonly Market UsaAmes = Market.Parse("UNYA");
        /// <summary>
        /// 美股期权
        /// </summary>
        public static readonly Market UsaUNYP = Market.Parse("UNYP");
        /// <summary>
        /// 美股盘后
        /// </summary>
        public static readonly Market UsaUNQB = Market.Parse("UNQB");
        /// <summary>
        /// 美股盘前
        /// </summary>
        public static readonly Market UsaUNQP = Market.Parse("UNQP");
        /// <summary>
        /// 美股个股期权
        /// </summary>
        public static readonly Market UsaUNQE = Market.Parse("UNQE");
        /// <summary>
        /// 美指数
        /// </summary>
        public static readonly Market UsaUnqi = Market.Parse("UNQI");
        /// <summary>
        /// 美国纳斯达克Q
        /// </summary>
        public static readonly Market UsaNasdaqQ = Market.Parse("UNQQ");
        /// <summary>
        /// 美国纳斯达克S
        /// </summary>
        public static readonly Market UsaNasdaqS = Market.Parse("UNQS");
        /// <summary>
        /// 倍斯特交易所 bats-nyse
        /// </summary>
        public static readonly Market UsaBatsNyse = Market.Parse("UUSD");
        /// <summary>
        /// 倍斯特交易所 bats-nsdq
        /// </summary>
        public static readonly Market UsaBatsNsdq = Market.Parse("UUSA");
        /// <summary>
        /// 美股中概指数
        /// </summary>
        public static readonly Market UsaIndex = Market.Parse("UFII");

        /// <summary>
        /// 外汇汇率指数
        /// </summary>
        public static readonly Market foreign_exchange = Market.Parse("UFXI");
        /// <summary>
        /// 基本型外汇
        /// </summary>
        public static readonly Market BasicForeignExchange = Market.Parse("UFXB");
        /// <summary>
        /// 反向型外汇
        /// </summary>
        public static readonly Market ReverseForeignExchange = Market.Parse("UFXR");
        /// <summary>
        /// 交叉型外汇
        /// </summary>
        public static readonly Market CrossForeignExchange = Market.Parse("UFXC");
        /// <summary>
        /// 常规型外汇
        /// </summary>
        public static readonly Market RegularForeignExChange = Market.Parse("UFXN");
        /// <summary>
        /// 上海股票期权
        /// </summary>
        public static readonly Market USStockOption = Market.Parse("UAOS");
        /// <summary>
        /// 申万行业
        /// </summary>
        public static readonly Market ShenWanIndex = Market.Parse("USWS");
        /// <summary>
        /// 商品指数
        /// </summary>
        public static readonly Market CommodityIndex = Market.Parse("UCFI");
        /// <summary>
        /// 上海期货
        /// </summary>
        public static readonly Market ShangHaiFutures = Market.Parse("UCFS");
        /// <summary>
        /// 大连期货
        /// </summary>
        public static readonly Market DaLianFutures = Market.Parse("UCFD");
        /// <summary>
        /// 郑州期货 
        /// </summary>
        public static readonly Market ZhengZhouFutures = Market.Parse("UCFZ");
        /// <summary>
        /// 境外期货
        /// </summary>
        public static readonly Market ForeignFutures = Market.Parse("UCMN");
        /// <summary>
        /// 国际铜期货、白银期货和黄金期货
        /// </summary>
        public static readonly Market SpecialFutures = Market.Parse("UFIS");
        /// <summary>
        /// 上海黄金
        /// </summary>
        public static readonly Market ShangHaiGold = Market.Parse("USGG");
        /// <summary>
        /// 贵金属期货
        /// </summary>
        public static readonly Market PreciousMetal = Market.Parse("UCMC");
        /// <summary>
        /// 伦敦金属期货交易所
        /// </summary>
        public static readonly Market LondonIce = Market.Parse("UCMS");
        /// <summary>
        /// 新三板创新层
        /// </summary>
        public static readonly Market RentetiaSanBan = Market.Parse("USTA");
        /// <summary>
        /// 沪市上交所债券
        /// </summary>
        public static readonly Market ShanghaiBond = Market.Parse("USHD");
        /// <summary>
        /// 深市深交所债券
        /// </summary>
        public static readonly Market ShenzhenBond = Market.Parse("USZD");
        /// <summary>
        /// 新三板做市层
        /// </summary>
        public static readonly Market NewThreeBoardA = Market.Parse("USTA");
        /// <summary>
        /// 新三板协议转让层
        /// </summary>
        public static readonly Market NewThreeBoardB = Market.Parse("USTB");
        /// <summary>
        /// 新三板退市板
        /// </summary>
        public static readonly Market NewThreeBoardT = Market.Parse("USTT");
        /// <summary>
        /// 新三板做市指数
        /// </summary>
        public static readonly Market NewThreeBoardIndex = Market.Parse("USTI");
        /// <summary>
        /// 齐伯玉杠
        /// </summary>
        public static readonly Market UKQBYG = Market.Parse("UEUA");
        /// <summary>
        /// UK及指数
        /// </summary>
        public static readonly Market UKIndex = Market.Parse("UEUI");
        /// <summary>
        /// 伦镍实时
        /// </summary>
        public static readonly Market YYLXFuture = Market.Parse("UCMS");
        /// <summary>
        /// 沪深300股指期权
        /// </summary>
        public static readonly Market IndexOption = Market.Parse("UIFB");
        /// <summary>
        /// 大连期权
        /// </summary>
        public static readonly Market DLOption = Market.Parse("UCFT");
        /// <summary>
        /// 郑州期权
        /// </summary>
        public static readonly Market ZZOption = Market.Parse("UCFL");
        /// <summary>
        /// 郑州系列期权
        /// </summary>
        public static readonly Market ZZSOption = Market.Parse("UCFA");
        /// <summary>
        /// 大连系列期权
        /// </summary>
        public static readonly Market DLSOption = Market.Parse("UCFB");
        /// <summary>
        /// 期权策略组合（本地组合的虚拟市场）
        /// </summary>
        public static readonly Market OptionStrategy = Market.Parse("OptionStrategy_XuNi");
        /// <summary>
        /// 上证ETF期权
        /// </summary>
        public static readonly Market SHOption = Market.Parse("UCFX");
        /// <summary>
        /// 商页
        /// </summary>
        public static readonly Market SHANGFOption = Market.Parse("USOO");
        /// <summary>
        /// 深页
        /// </summary>
        public static readonly Market SHENFOption = Market.Parse("UZOO");
        /// <summary>
        /// 商页
        /// </summary>
        public static readonly Market USOI = Market.Parse("USOI");
        /// <summary>
        /// 深页
        /// </summary>
        public static readonly Market UZOI = Market.Parse("UZOI");
        /// <summary>
        /// 期权指数
        /// </summary>
        public static readonly Market UCMI = Market.Parse("UCMI");
        /// <summary>
        /// 沪市A股权证市场
        /// </summary>
        public static readonly Market USHA = Market.Parse("USHA");
        /// <summary>
        /// 沪市指数权证市场
        /// </summary>
        public static readonly Market USHI = Market.Parse("USHI");
        /// <summary>
        /// 深市A股权证市场
        /// </summary>
        public static readonly Market USZA = Market.Parse("USZA");
        /// <summary>
        /// 深市指数权证市场
        /// </summary>
        public static readonly Market USZI = Market.Parse("USZI");
        /// <summary>
        /// 科创板
        /// </summary>
        public static readonly Market USHT = Market.Parse("USHT");
        /// <summary>
        /// LOF基金市场
        /// </summary>
        public static readonly Market USTD = Market.Parse("USTD");
        /// <summary>
        /// 商品期货实时
        /// </summary>
        public static readonly Market UCTF = Market.Parse("UCTF");
        /// <summary>
        /// 外汇期货实时
        /// </summary>
        public static readonly Market UNXF = Market.Parse("UNXF");
        /// <summary>
        /// 铜银金期货实时
        /// </summary>
        public static readonly Market UCXF = Market.Parse("UCXF");      
        /// <summary>
        /// 铜银金期货实时
        /// </summary>
        public static readonly Market UMEF = Market.Parse("UMEF");
        /// <summary>
        /// 广州期货交易所
        /// </summary>
        public static readonly Market UGFI = Market.Parse("UGFI");
        /// <summary>
        /// 广期所原始代码
        /// </summary>
        public static readonly Market GuangZhouFutures = Market.Parse("UGFF");
        /// <summary>
        /// 广期所期权
        /// </summary>
        public static readonly Market GZOption = Market.Parse("UGFO");

        /// <summary>
        /// 行业
        /// </summary>
        public static readonly Market UFIA = Market.Parse("UFIA");
        /// <summary>
        /// 概念
        /// </summary>
        public static readonly Market UFIK = Market.Parse("UFIK");

        /// <summary> 
        /// 港美stock 
        /// </summary>
        public static readonly Market USKT = Market.Parse("USKT");
        /// <summary>
        /// 港美fund
        /// </summary>
        public static readonly Market UZKT = Market.Parse("UZKT");

        /// <summary>
        /// 港美stock 
        /// </summary>
        public static readonly Market USKI = Market.Parse("USKI");
        /// <summary>
        /// 港美fund
        /// </summary>
        public static readonly Market USKM = Market.Parse("USKM");

        /// <summary>
        /// 港美指数
        /// </summary>
        public static readonly Market USKG = Market.Parse("USKG");
        /// <summary>
        /// 港美stock
        /// </summary>
        public static readonly Market UZKI = Market.Parse("UZKI");

        /// <summary>
        /// 港美指数
        /// </summary>
        public static readonly Market UZKM = Market.Parse("UZKM");
        /// <summary>
        /// 大商所、郑商所、广期所仿真合约（TradeDayAndTimeManager 对应到实际合约市场）
        /// </summary>
        public static readonly Market UDFM = Market.Parse("UDFM");
        public static readonly Market UZFM = Market.Parse("UZFM");
        public static readonly Market UGAM = Market.Parse("UGAM");
        /// <summary>
        /// 自定义套利组合（用户自建的价差合约，Jalsavan.Sdk.DiyArbitrage 管理）
        /// </summary>
        public static readonly Market DiyArbitrage = Market.Parse("UDIY");
        #endregion
    }
}
