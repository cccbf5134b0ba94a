/*
 * Holds one static lookup table that maps each listed market to the key of the quotation page
 * layout used for it. Many markets share a key. The Shanghai and Shenzhen index markets and UZZI
 * map to INDEX, and the fund markets to Fund. The futures, options and commodity index markets map
 * to IndexFuture, the Hong Kong stock markets to hongkong, and the foreign exchange markets to
 * Exchange. The class has no methods; callers read the dictionary directly.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// Carries only static state, so no instance is ever needed.
    /// </summary>
    public class FuturesDataHelper
    {
        /// <summary>
        /// Each market may appear once: a repeated key makes the collection initializer throw
        /// ArgumentException when the field is initialized, which surfaces as a
        /// TypeInitializationException. A market not listed has no entry, so the indexer throws
        /// KeyNotFoundException while TryGetValue returns false. Some keys have one market, such as
        /// PreciousMetal to LondonGold and UKQBYG to UK. NewThreeBoardA and NewThreeBoardB share
        /// NewThreeBoard, while NewThreeBoardT and NewThreeBoardIndex have their own keys. The
        /// field is public and writable, so entries can also be changed at run time.
        /// </summary>
        public static Dictionary<Market, string> MarketToQuotationLayoutKey = new Dictionary<Market, string>
        {
            //大盘
            {Markets.ShanghaiIndex, QuotationLayoutKeys.INDEX},
            {Markets.ShenzhenIndex, QuotationLayoutKeys.INDEX},
            {Markets.UZZI, QuotationLayoutKeys.INDEX},
            //板块
            {Markets.JalsavanIndex, QuotationLayoutKeys.Block},
            {Markets.JalsavanTreeIndustry, QuotationLayoutKeys.Block},
            //基金
            {Markets.ShanghaiFund, QuotationLayoutKeys.Fund},
            {Markets.ShenzhenFund, QuotationLayoutKeys.Fund},
            //全球 
            {Markets.UsaIndex, QuotationLayoutKeys.global},
            {Markets.HongkongIndex, QuotationLayoutKeys.global},
            //同花顺综合指数
            {Markets.UCMI, QuotationLayoutKeys.global},
            //期货
            {Markets.IndexFuture, QuotationLayoutKeys.IndexFuture},
            {Markets.ShangHaiFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.DaLianFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.ZhengZhouFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.GuangZhouFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.ForeignFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.UCTF, QuotationLayoutKeys.IndexFuture},
            {Markets.UNXF, QuotationLayoutKeys.IndexFuture},
            {Markets.UCXF, QuotationLayoutKeys.IndexFuture},
            {Markets.UMEF, QuotationLayoutKeys.IndexFuture},
            {Markets.SpecialFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.LondonIce, QuotationLayoutKeys.IndexFuture},
            {Markets.PreciousMetal, QuotationLayoutKeys.LondonGold},
            {Markets.DLOption, QuotationLayoutKeys.IndexFuture},
            {Markets.ZZOption, QuotationLayoutKeys.IndexFuture},
            {Markets.SHOption, QuotationLayoutKeys.IndexFuture},
            {Markets.GZOption, QuotationLayoutKeys.IndexFuture},
            {Markets.SHANGFOption, QuotationLayoutKeys.IndexFuture},
            {Markets.SHENFOption, QuotationLayoutKeys.IndexFuture},
            {Markets.IndexOption, QuotationLayoutKeys.IndexFuture},
            {Markets.CommodityIndex, QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFutures, QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesIndex, QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesStock, QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesInterestRate, QuotationLayoutKeys.IndexFuture},
            {Markets.HongKongFuturesOtherMarket, QuotationLayoutKeys.IndexFuture},
            //股票
            {Markets.HongkongStock, QuotationLayoutKeys.hongkong},
            {Markets.HongkongStockG, QuotationLayoutKeys.hongkong},
            {Markets.HongkongW, QuotationLayoutKeys.hongkong},
            {Markets.HongkongD, QuotationLayoutKeys.hongkong},
            {Markets.HongkongB, QuotationLayoutKeys.hongkong},
            {Markets.HongkongFund, QuotationLayoutKeys.hongkong},
            {Markets.UsaAmes, QuotationLayoutKeys.USA},
            {Markets.UsaNasdaqQ, QuotationLayoutKeys.USA},
            {Markets.UsaNasdaqS, QuotationLayoutKeys.USA},
            {Markets.UsaNyse, QuotationLayoutKeys.USA},
            {Markets.UKQBYG, QuotationLayoutKeys.UK},
            {Markets.UsaUnyc, QuotationLayoutKeys.USA},
            //外汇
            {Markets.foreign_exchange, QuotationLayoutKeys.Exchange},
            {Markets.BasicForeignExchange, QuotationLayoutKeys.Exchange},
            {Markets.ReverseForeignExchange, QuotationLayoutKeys.Exchange},
            {Markets.CrossForeignExchange, QuotationLayoutKeys.Exchange},
            {Markets.ShangHaiGold, QuotationLayoutKeys.GoldSpot},
            //债券
            {Markets.ShanghaiBond, QuotationLayoutKeys.Bonds},
            {Markets.ShenzhenBond, QuotationLayoutKeys.Bonds},
            //新三板同花顺
            {Markets.NewThreeBoardA,QuotationLayoutKeys.NewThreeBoard },
            {Markets.NewThreeBoardB,QuotationLayoutKeys.NewThreeBoard },
            {Markets.NewThreeBoardT,QuotationLayoutKeys.NewThreeBoardT },
            {Markets.NewThreeBoardIndex,QuotationLayoutKeys.NewThreeBoardIndex },

            {Markets.UZFM,QuotationLayoutKeys.IndexFuture },
            {Markets.UDFM,QuotationLayoutKeys.IndexFuture },
            {Markets.UGAM,QuotationLayoutKeys.IndexFuture },
        };
    }
}
