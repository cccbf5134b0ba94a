/*
 * Static catalogue of Market constants, each a four-letter code, plus MarketInfos, the table
 * pairing a few markets with numeric ids. Because Market equality is by code string, constants
 * with the same string are interchangeable: USHA and ShanghaiStockA, RentetiaSanBan and
 * NewThreeBoardA, LondonIce and YYLXFuture, and similar pairs. Constants left out of every
 * classification property on Market, such as JalsavanIndex, PreciousMetal or StockOff, answer
 * false to all of them.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk {

    public sealed class Markets {

        // 特殊市场表示无效值
        public static readonly Market Special = new Market("SPECIAL");

        // 沪A
        public static readonly Market ShanghaiStockA = new Market("USHA");

        // 沪B
        public static readonly Market ShanghaiStockB = new Market("USHB");

        // 沪指
        public static readonly Market ShanghaiIndex = new Market("USHI");

        // 沪基金
        public static readonly Market ShanghaiFund = new Market("USHJ");

        // 沪风险警示
        public static readonly Market ShanghaiRisk = new Market("USHT");

        // 沪停牌
        public static readonly Market StockOff = new Market("USHP");

        // 深退市整理段
        public static readonly Market QuitArrange = new Market("USZP");

        // 深A
        public static readonly Market ShenzhenStockA = new Market("USZA");

        // 深B
        public static readonly Market ShenzhenStockB = new Market("USZB");

        // 深指
        public static readonly Market ShenzhenIndex = new Market("USZI");

        // 深基金
        public static readonly Market ShenzhenFund = new Market("USZJ");

        // 运油屿期货
        public static readonly Market IndexFuture = new Market("UIFF");

        public static readonly Market JalsavanIndex = new Market("URFI");

        // 恒生A(港股通沪股通)
        public static readonly Market HongkongStock = new Market("UHKM");

        // 恒生指数
        public static readonly Market HongkongIndex = new Market("UHKI");

        // 港股通深股通
        public static readonly Market HongkongStockG = new Market("UHKG");

        // 恒生基金
        public static readonly Market HongkongFund = new Market("UHKT");

        /// <summary>
        /// 恒生W股
        /// </summary>
        public static readonly Market HongkongW = new Market("UHKW");

        /// <summary>
        /// 国内企业红筹股
        /// </summary>
        public static readonly Market HongkongD = new Market("UHKD");

        /// <summary>
        /// 港股B股
        /// </summary>
        public static readonly Market HongkongB = new Market("UHKB");


        // 纽交所
        public static readonly Market UsaNyse = new Market("UNYN");
        
        // 美交所
        public static readonly Market UsaAmes = new Market("UNYA");

        // 纳斯达克全球精选
        public static readonly Market UsaNasdaqQ = new Market("UNQQ");

        // 纳斯达克资本
        public static readonly Market UsaNasdaqS = new Market("UNQS");


        // 美国指数
        public static readonly Market UsaIndex = new Market("UFII");

        // 外汇
        public static readonly Market foreign_exchange = new Market("UFXI");

        /// <summary>
        /// 外汇基本货币
        /// </summary>
        public static readonly Market BasicForeignExchange = new Market("UFXB");

        /// <summary>
        /// 外汇反向汇率
        /// </summary>
        public static readonly Market ReverseForeignExchange = new Market("UFXR");
        
        /// <summary>
        /// 外汇交叉汇率
        /// </summary>
        public static readonly Market CrossForeignExchange = new Market("UFXC");

        // 上期所
        public static readonly Market ShangHaiFutures = new Market("UCFS");

        // 大商所
        public static readonly Market DaLianFutures = new Market("UCFD");

        // 中金所
        public static readonly Market ZhengZhouFutures = new Market("UCFZ");

        // 外盘期货
        public static readonly Market ForeignFutures = new Market("UCMN");

        // 上海黄金
        public static readonly Market ShangHaiGold = new Market("USGG");
        public static readonly Market PreciousMetal = new Market("UCMC");

        // 伦敦原银
        public static readonly Market LondonIce = new Market("UCMS");


        // 新三板转板
        public static readonly Market RentetiaSanBan = new Market("USTA");

        /// <summary>
        /// 沪债
        /// </summary>
        public static readonly Market ShanghaiBond = new Market("USHD");
        /// <summary>
        /// 深债
        /// </summary>
        public static readonly Market ShenzhenBond = new Market("USZD");

        /// <summary>
        /// 新三板转板
        /// </summary>
        public static readonly Market NewThreeBoardA = new Market("USTA");
        /// <summary>
        /// 新三板股票
        /// </summary>
        public static readonly Market NewThreeBoardB = new Market("USTB");
        /// <summary>
        /// Both belong to the set tested by Market.IsOneOfNewThree.
        /// </summary>
        public static readonly Market NewThreeBoardT = new Market("USTT");
        public static readonly Market NewThreeBoardIndex = new Market("USTI");

        /// <summary>
        /// 银银联期货, 就是波罗的海
        /// </summary>
        public static readonly Market YYLXFuture = new Market("UCMS");

        /// <summary>
        /// Aliases named after their codes; they equal ShanghaiStockA, ShanghaiIndex,
        /// ShenzhenStockA, ShenzhenIndex and ShanghaiRisk, and serve as the keys of MarketInfos.
        /// </summary>
        public static readonly Market USHA = new Market("USHA");
        public static readonly Market USHI = new Market("USHI");
        public static readonly Market USZA = new Market("USZA");
        public static readonly Market USZI = new Market("USZI");
        public static readonly Market USHT = new Market("USHT");

        /// <summary>
        /// Static initializers run in textual order, so this table must stay below the aliases it
        /// uses; placed above them, its keys would all be default(Market), which are equal, and the
        /// duplicate adds would make type initialization throw. Only these five markets have an id,
        /// so Market.Info is null and ParseFromOldID gives a bad value for every other one.
        /// </summary>
        internal static readonly Dictionary<Market, MarketInfo> MarketInfos = new Dictionary<Market, MarketInfo> {
            { USHI,new MarketInfo(16) },
            { USHT,new MarketInfo(22) },
            { USHA,new MarketInfo(17) },
            { USZI,new MarketInfo(32) },
            { USZA,new MarketInfo(33) },
        };
    }

}
