/*
 * Sorts a Market into business groups through extension predicates. Each predicate either checks
 * the market against a fixed set of static Markets values with IsOneOf, or compares its
 * ParentMarket with an index market. Broader groups reuse narrower ones: IsHongKongFutures and
 * IsCMERealtimeMarket feed the futures, quote-depth and settlement tests, and IsDeafaultPage and
 * HasConfigedMarket together decide IsNeedReveal. No state is kept, so the predicates can be
 * called in any order. GetMarketsByParentIds works differently: it scans the Markets fields by
 * reflection and returns the names of those whose parent's ParentOldId is in a given set.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// The list-based groups only know the markets written into them, so a new Markets value
    /// belongs to none of these groups until it is added to the relevant lists; only the
    /// ParentMarket-based checks pick up new markets on their own.
    /// </summary>
    public static class MarketTypeExtension
    {
        /// <summary>
        /// 是否为CME品种（芝加哥标准时间15:00交易）
        /// </summary>
        public static bool IsCMERealtimeMarket(this Market market)
        {
            // These four real-time markets are reused by ShouldHiddenFiveQuotation, IsFutureStock,
            // IsCalRisePercentByPreSettle, IsFutureOrSpot, IsForeignExchange and
            // HasConfigedMarket, so changing this set changes all of them.
            return market.IsOneOf(Markets.UCTF, Markets.UNXF, Markets.UCXF, Markets.UMEF);
        }

        /// <summary>
        /// 是否隐藏五档
        /// </summary>
        public static bool ShouldHiddenFiveQuotation(this Market market)
        {
            // Hides the five-level quote for Dalian and Zhengzhou futures, foreign futures, index
            // futures, four option markets, precious metal, every Hong Kong futures market and the
            // CME real-time set. ShangHaiFutures, SHOption, SHANGFOption and SHENFOption are not
            // listed, so they return false.
            return market.IsOneOf(
                Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures,
                Markets.SpecialFutures, Markets.LondonIce,//国内期货 境外期货 COMEX铜银金 LME伦敦期货
                Markets.IndexFuture, Markets.IndexOption, Markets.DLOption, Markets.ZZOption,
                Markets.PreciousMetal
            ) || market.IsHongKongFutures() || market.IsCMERealtimeMarket();  //是否隐藏五档
        }

        /// <summary>
        /// 是否港股期货
        /// </summary>
        public static bool IsHongKongFutures(this Market market)
        {
            // The five Hong Kong futures codes. ShouldHiddenFiveQuotation,
            // IsCalRisePercentByPreSettle, IsFutureOrSpot and IsForeignExchange reach them through
            // this call, while HasConfigedMarket lists them itself.
            return market.IsOneOf(
                Markets.HongKongFutures, Markets.HongKongFuturesStock, Markets.HongKongFuturesIndex,
                Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket
            );            
        }

        /// <summary>
        /// True only for the Shanghai and Shenzhen index markets, UZZI and the new-three-board
        /// index market; stock markets return false.
        /// </summary>
        public static bool CanSupportLeadIndex(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.UZZI, Markets.NewThreeBoardIndex);
        }

        /// <summary>
        /// 是否为上海期货
        /// </summary>
        public static bool IsShangHaiFutures(this Market market)
        {
            return market.IsOneOf(Markets.ShangHaiFutures);
        }

        /// <summary>
        /// 是否为香港市场品种
        /// </summary>
        public static bool IsOneOfHongkong(this Market market)
        {
            // Seven Hong Kong quote markets plus the seven T+0 markets, fourteen in all;
            // HongkongJalsavanIndex is not among them. IsProductFuturePro excludes all fourteen
            // through this call.
            return market.IsOneOf(
                Markets.HongkongIndex, Markets.HongkongFund,
                Markets.HongkongStock, Markets.HongkongStockG,
                Markets.HongkongW, Markets.HongkongD,
                Markets.HongkongB,
                //港美T+0数据
                Markets.USKI, Markets.USKM, Markets.USKG, Markets.UZKI, Markets.UZKM, Markets.UZKT, Markets.USKT
            );
        }

        /// <summary>
        /// 判断是否为期货的市场
        /// </summary>
        /// <returns>是否为上期所大商所郑商所</returns>
        public static bool IsFutureStock(this Market market)
        {
            // Domestic commodity futures plus foreign futures, SpecialFutures and the CME set.
            // Unlike IsFutureOrSpot, it does not include IndexFuture or ShangHaiGold.
            return market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures,
                Markets.ZhengZhouFutures, Markets.ForeignFutures, 
                Markets.SpecialFutures //国内期货 境外期货 COMEX铜银金
            ) || market.IsCMERealtimeMarket();
        }

        /// <summary>
        /// 是否采用前结算计算涨跌幅
        /// </summary>
        public static bool IsCalRisePercentByPreSettle(this Market market)
        {
            // Superset of IsFutureStock: it adds LondonIce, index futures, gold, Guangzhou
            // futures, the commodity index, YYLXFuture, the option markets and Hong Kong futures.
            // So every market IsFutureStock accepts also computes its change from the previous
            // settlement.
            return market.IsOneOf(
                Markets.ForeignFutures, Markets.LondonIce, //境外期货
                Markets.SpecialFutures, //国内期货 COMEX
                Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, //国内期货                 
                Markets.IndexFuture, Markets.ShangHaiGold, Markets.GuangZhouFutures, Markets.CommodityIndex, //期货类
                Markets.DLOption, Markets.ZZOption, Markets.YYLXFuture, Markets.SHOption, Markets.IndexOption,
                Markets.SHANGFOption, Markets.SHENFOption
            ) || market.IsHongKongFutures() || market.IsCMERealtimeMarket();
        }

        /// <summary>
        /// 是否为上证或深证的A股
        /// </summary>
        public static bool IsOneOfShanghaiShenzhenStockA(this Market market)
        {
            // Five markets: besides the two A-share markets it counts the risk-warning board and
            // both delisted markets.
            return market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff
            );
        }

        /// <summary>
        /// 是否为上证指数成份股
        /// </summary>
        public static bool IsOneOfShanghaiStock(this Market market)
        {
            // Uses ParentMarket rather than a list, so any market whose parent is ShanghaiIndex
            // qualifies without editing this method; IsChinaStock combines it with
            // IsOneOfShenzhenStock.
            return market.ParentMarket == Markets.ShanghaiIndex;
        }

        /// <summary>
        /// 是否为深证指数成份股
        /// </summary>
        public static bool IsOneOfShenzhenStock(this Market market)
        {
            return market.ParentMarket == Markets.ShenzhenIndex;
        }

        /// <summary>
        /// 是否是期货和现货
        /// </summary>
        public static bool IsFutureOrSpot(this Market market)
        {
            // Adds gold, index futures, the commodity index and YYLXFuture to the foreign-futures
            // set. IsNotHomeFutures removes IsHomeFutures from this result, and IsFuturesSelf
            // widens it.
            return market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures,
                     Markets.ZhengZhouFutures, Markets.CommodityIndex, Markets.ForeignFutures, Markets.YYLXFuture,
                     Markets.LondonIce, Markets.SpecialFutures
            ) || market.IsHongKongFutures() || market.IsCMERealtimeMarket();
        }

        /// <summary>
        /// 判断是期权
        /// </summary>
        public static bool IsOption(this Market market)
        {
            // Six option markets; the serial option markets ZZSOption and DLSOption are not
            // included. IsProOrderOption and IsFiveQuotationOption each keep four of these six.
            return market.IsOneOf(Markets.DLOption, Markets.SHANGFOption,
                Markets.SHOption, Markets.ZZOption, Markets.IndexOption, Markets.SHENFOption);
        }

        /// <summary>
        /// 是否系列期权: the Zhengzhou and Dalian serial-option markets (郑州系列期权, 大连系列期权).
        /// </summary>
        public static bool IsSerialOption(this Market market)
        {
            // Kept apart from IsOption, so a serial-option market returns false there but true
            // here.
            return market.IsOneOf(Markets.ZZSOption, Markets.DLSOption);
        }

        /// <summary>
        /// 是否国内期权
        /// </summary>
        public static bool IsProOrderOption(this Market market)
        {
            // IsOption without SHANGFOption and SHENFOption.
            return market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption, Markets.IndexOption);
        }

        /// <summary>
        /// 是否交易所标准套利合约（大商所、郑商所、广期所）: the three markets that the watch-list
        /// filter groups as arbitrage and whose contracts TradeDayAndTimeManager maps to their exchange.
        /// </summary>
        public static bool IsArbitrageMarket(this Market market)
        {
            // Matches only UDFM, UZFM and UGAM. DiyArbitrage is tested separately by
            // IsDiyArbitrageMarket and does not match here.
            return market.IsOneOf(Markets.UDFM, Markets.UZFM, Markets.UGAM);
        }

        /// <summary>
        /// An option or an exchange's standard arbitrage contract: the two whose lists show the
        /// exchange's own code (original_code) instead of the client's.
        /// </summary>
        public static bool IsOptionOrArbitrageMarket(this Market market)
        {
            // For example, DLOption passes through IsOption and UDFM through IsArbitrageMarket,
            // while DiyArbitrage fails both and returns false.
            return market.IsOption() || market.IsArbitrageMarket();
        }

        /// <summary>
        /// A Shanghai or Shenzhen stock (one under either exchange's index), the markets whose
        /// lists show the day's price limits.
        /// </summary>
        public static bool IsChinaStock(this Market market)
        {
            return market.IsOneOfShanghaiStock() || market.IsOneOfShenzhenStock();
        }

        /// <summary>
        /// 是否自定义套利组合（用户自建的价差合约）
        /// </summary>
        public static bool IsDiyArbitrageMarket(this Market market)
        {
            // A single equality test with ==, not IsOneOf.
            return market == Markets.DiyArbitrage;
        }

        /// <summary>
        /// Tests the parent market, not the market itself, against USOI and UZOI, so any market
        /// with either parent counts. SHANGFOption and SHENFOption are not compared directly.
        /// </summary>
        public static bool IsFinancialOption(this Market market)
        {
            return market.ParentMarket.IsOneOf(Markets.USOI, Markets.UZOI);
        }

        /// <summary>
        /// 是否需要进行特殊处理
        /// </summary>
        public static bool IsFuturesSelf(this Market market)
        {
            // Union of IsFutureOrSpot, the four forex markets of IsOneOfForeign, and
            // PreciousMetal. For example, BasicForeignExchange is not a future but still returns
            // true.
            return market.IsFutureOrSpot() || market.IsOneOfForeign() || market.IsOneOf(Markets.PreciousMetal);
        }

        /// <summary>
        /// 是否为国内期货（匹配平今）
        /// </summary>
        public static bool IsChinaFutures(this Market market)
        {
            // The markets of IsDomesticFuture plus CommodityIndex.
            return market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture,
                Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures,
                Markets.CommodityIndex
            );
        }

        /// <summary>
        /// IsOption without DLOption and ZZOption.
        /// </summary>
        public static bool IsFiveQuotationOption(this Market market)
        {
            return market.IsOneOf(Markets.SHOption, Markets.SHANGFOption, Markets.IndexOption, Markets.SHENFOption);
        }

        /// <summary>
        /// 是否为外汇
        /// </summary>
        public static bool IsForeignExchange(this Market market)
        {
            // Unlike IsOneOfForeign, which checks the four forex quote markets, this checks
            // futures markets: ForeignFutures, LondonIce, SpecialFutures, the Hong Kong futures
            // and the CME set.
            return market.IsOneOf(Markets.ForeignFutures, Markets.LondonIce, Markets.SpecialFutures) || market.IsHongKongFutures() || market.IsCMERealtimeMarket();
        }

        /// <summary>
        /// 申万二级
        /// </summary>
        public static bool IsFuturesIndex(this Market market)
        {
            return market.IsOneOf(Markets.ShenWanIndex);
        }

        /// <summary>
        /// 沪深300
        /// </summary>
        public static bool IsIndexFuture(this Market market)
        {
            return market.IsOneOf(Markets.IndexFuture);
        }

        /// <summary>
        /// 贵金属现货
        /// </summary>
        public static bool IsSpot(this Market market)
        {
            return market.IsOneOf(Markets.ShangHaiGold);
        }

        /// <summary>
        /// 判断市场是否为美国市场
        /// </summary>
        public static bool IsOneOfUsa(this Market market)
        {
            // Eight US markets. The pre-market, after-hours and option markets (UsaUNQB, UsaUNQP,
            // UsaUNYP, UsaUNQE) and both Bats markets are not included.
            return market.IsOneOf(Markets.UsaUnyi, Markets.UsaUnqi, Markets.UsaAmes, Markets.UsaIndex,
                Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse, Markets.UsaUnyc);
        }

        /// <summary>
        /// 判断市场是否为英国市场
        /// </summary>
        public static bool IsOneOfUK(this Market market)
        {
            return market.IsOneOf(Markets.UKQBYG);
        }

        /// <summary>
        /// 外汇市场
        /// </summary>
        public static bool IsOneOfForeign(this Market market)
        {
            // The same four markets back IsUnSupportF10 and part of IsFuturesSelf. The
            // exchange-rate index market foreign_exchange is not one of them.
            return market.IsOneOf(Markets.BasicForeignExchange,
                Markets.ReverseForeignExchange, Markets.CrossForeignExchange, Markets.RegularForeignExChange);
        }

        /// <summary>
        /// A market that has no F10 profile (002's main chart page hides its F10 tab): the foreign-exchange
        /// markets, which quote no company.
        /// </summary>
        public static bool IsUnSupportF10(this Market market)
        {
            return market.IsOneOfForeign();
        }

        /// <summary>
        /// 判断市场是否为债券市场
        /// </summary>
        public static bool IsOneofBonds(this Market market)
        {
            // The two exchange bond markets plus USTD.
            return market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD);
        }

        /// <summary>
        /// 判断市场是否为B股市场
        /// </summary>
        public static bool IsOneOfStockB(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiStockB, Markets.ShenzhenStockB);
        }

        /// <summary>
        /// 判断是否为新三板市场
        /// </summary>
        public static bool IsOneOfNewThree(this Market market)
        {
            return market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardIndex, Markets.NewThreeBoardT);
        }

        /// <summary>
        /// 判断是否为新三板市场和北交所市场
        /// </summary>
        public static bool IsOneOfNewThreeOrBeiJing(this Market market)
        {
            // IsOneOfNewThree plus USTM and USTJ.
            return market.IsOneOf(Markets.USTM, Markets.USTJ, Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardIndex, Markets.NewThreeBoardT);
        }

        /// <summary>
        /// 判断是否为基金市场
        /// </summary>
        public static bool IsOneOfFund(this Market market)
        {
            return market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund);
        }

        /// <summary>
        /// 是否不属于该市场
        /// </summary>
        public static bool IsNotOneOf(this Market market, params Market[] markets)
        {
            // Passes the same params array to IsOneOf and negates the result.
            return !market.IsOneOf(markets);
        }

        /// <summary>
        /// 判断是否为国内期货（中金，上期所，大商所，郑商所）
        /// </summary>
        public static bool IsDomesticFuture(this Market market)
        {
            // IsHomeFutures returns exactly this. IsOnlyChinaFutures, IsProOrderFuture and
            // IsReplaceFutures are this set without ShangHaiGold.
            return market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
        }

        /// <summary>
        /// Only the four domestic futures exchanges (中金，上期所，大商所，郑商所): IsDomesticFuture without the gold exchange.
        /// </summary>
        public static bool IsOnlyChinaFutures(this Market market)
        {
            return market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
        }

        /// <summary>
        /// 国内期货: the domestic futures under the name the rise-and-fall rules give them.
        /// </summary>
        public static bool IsHomeFutures(this Market market) => market.IsDomesticFuture();

        /// <summary>
        /// 均价期货: the domestic futures market whose contracts are not among the four exchanges with
        /// level-2 order quotes (IsProOrderFuture), that is 上海黄金 (its codes are cut to their letters, not to a main contract's variety).
        /// </summary>
        public static bool IsAvgFutures(this Market market) => market.IsDomesticFuture() && !market.IsProOrderFuture();

        /// <summary>
        /// 外盘: futures and spot markets other than the domestic futures.
        /// </summary>
        public static bool IsNotHomeFutures(this Market market) => market.IsFutureOrSpot() && !market.IsHomeFutures();

        /// <summary>
        /// 判断是否为国内有二级报价的期货
        /// </summary>
        public static bool IsProOrderFuture(this Market market)
        {
            // The same four markets as IsOnlyChinaFutures and IsReplaceFutures. IsAvgFutures
            // removes this set from IsDomesticFuture: ShangHaiGold passes IsDomesticFuture and
            // fails here, so it returns true, while DaLianFutures passes both and returns false.
            // ShangHaiGold is the only market left.
            return market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
        }

        /// <summary>
        /// 能替换数据的期货
        /// </summary>
        public static bool IsReplaceFutures(this Market market)
        {
            return market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures);
        }

        /// <summary>
        /// 有二级报价详情的期货
        /// </summary>
        public static bool IsHasSecondPeriodChinaFutures(this Market market)
        {
            // Drops IndexFuture from those four and adds CommodityIndex.
            return market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.CommodityIndex);
        }

        /// <summary>
        /// 产品化行情功能包含的市场品种中品
        /// </summary>
        public static bool IsProductFuturePro(this Market market)
        {
            //港股美股 基金交易 基金交易 债券交易 外汇交易 新三板交易
            if (market.IsOneOfHongkong() || market.IsOneOf(Markets.UKIndex, Markets.UKQBYG, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond,
                Markets.ShenzhenBond, Markets.USTD, Markets.USTM, Markets.USTJ, Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT,
                Markets.NewThreeBoardIndex, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse, Markets.UsaUnyc))
            {
                // A market in the exclusion list, including any of the fourteen from
                // IsOneOfHongkong, is outside the product feature.
                return false;
            }
            // Everything else returns true, including markets that appear in no list here; for
            // example, DaLianFutures gives true and HongkongStock gives false.
            return true;
        }

        /// <summary>
        /// 非需要第二屏的市场，需要直接定位到首页
        /// </summary>
        public static bool IsDeafaultPage(this Market market)
        {
            // Stock A/B, index, CDR, risk-warning and delisted markets, plus UKIndex, YYLXFuture
            // and RentetiaSanBan. Some entries are parsed from the same code strings as others,
            // such as ShanghaiStockA and USHA.
            if (market.IsOneOf(Markets.UsaUnyi, Markets.QuitArrange, Markets.ShanghaiRisk, Markets.UsaUnqi, Markets.RentetiaSanBan, Markets.ShenzhenStockA, Markets.UKIndex,
                Markets.USHA, Markets.USHT, Markets.ShanghaiStockB, Markets.StockOff, Markets.ShanghaiCDR, Markets.ShanghaiStockA,
                Markets.ShenzhenCDR, Markets.USZA, Markets.Special, Markets.USHI, Markets.YYLXFuture, Markets.ShenzhenStockB,Markets.USZI))
            {
                return true;
            }
            // Any market not listed, including unknown ones, does not open on the default page.
            return false;
        }

        /// <summary>
        /// 是否需要直接定位到市场首页
        /// </summary>
        public static bool IsNeedReveal(this Market market)
        {
            // The market must fail both lists. ShanghaiStockA fails the first test because it is a
            // default-page market, and DaLianFutures fails the second because it is configured, so
            // both return false. UFIA is in neither list nor in the CME set, so it returns true.
            return !market.IsDeafaultPage() && !market.HasConfigedMarket();
        }

        /// <summary>
        /// The markets that have a configured page, plus the CME real-time set. IsNeedReveal uses
        /// it as its second exclusion, so adding a market here stops it from being revealed.
        /// </summary>
        public static bool HasConfigedMarket(this Market market)
        {
            if (market.IsOneOf(Markets.foreign_exchange, Markets.NewThreeBoardIndex, Markets.UsaUnyc, Markets.SpecialFutures, Markets.ShanghaiIndex,
                Markets.NewThreeBoardB, Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ShanghaiIndex, Markets.ZhengZhouFutures,
                Markets.HongkongFund, Markets.CrossForeignExchange, Markets.HongkongStockG, Markets.SHOption, Markets.HongkongW,
                Markets.SHANGFOption, Markets.HongkongStock, Markets.USTM, Markets.USTJ,
                Markets.NewThreeBoardA, Markets.HongkongB, Markets.UsaNyse, Markets.ReverseForeignExchange, Markets.IndexFuture,
                Markets.HongkongD, Markets.UKQBYG, Markets.DaLianFutures, Markets.ShangHaiGold, Markets.CommodityIndex,
                Markets.JalsavanTreeIndustry, Markets.UsaAmes, Markets.PreciousMetal, Markets.ZZOption, Markets.UsaNasdaqQ, Markets.HongkongIndex,
                Markets.UsaNasdaqS, Markets.UsaIndex, Markets.JalsavanIndex, Markets.DLOption, Markets.ShangHaiFutures, Markets.ForeignFutures,
                Markets.IndexOption, Markets.UZZI, Markets.ShenzhenBond, Markets.ShanghaiBond, Markets.USTD,
                Markets.ShenzhenFund, Markets.NewThreeBoardT, Markets.ShanghaiFund, Markets.SHENFOption, Markets.LondonIce, Markets.ShenzhenIndex,
                Markets.ShenWanIndex, Markets.HongKongFutures, Markets.HongKongFuturesIndex, Markets.HongKongFuturesStock,
                Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket,
                //港美T+0数据
                Markets.USKI, Markets.USKM, Markets.USKG, Markets.UZKI, Markets.UZKM, Markets.UZKT, Markets.USKT
            ) || IsCMERealtimeMarket(market))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 量化A股模拟策略、上市公司行业涨幅榜单、行业详情页中A股列表
        /// </summary>
        public static bool IsOneOfSHSZ(this Market market)
        {
            // Stock, index, fund, bond, CDR, risk-warning and delisted markets of both exchanges,
            // plus USHA, USHI, USZA, USZI and USHT, which are parsed from the same codes as some
            // of those markets.
            return market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiIndex, Markets.ShanghaiFund, Markets.ShanghaiRisk,
                Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.StockOff, Markets.QuitArrange,
                Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShenzhenIndex, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USHA, Markets.USHI,
                Markets.USZA, Markets.USZI, Markets.USHT);
        }

        /// <summary>
        /// Returns strings in the form "Markets.FieldName", one for each Markets field whose
        /// parent's ParentOldId is in ids. The result is empty when ids is empty or nothing
        /// matches.
        /// </summary>
        public static List<string> GetMarketsByParentIds(int[] ids)
        {
            List<string> lists = new List<string>();
            // GetFields with no binding flags returns the public fields, static and instance.
            // Markets declares only public static readonly Market fields, so each of them is
            // visited.
            foreach (var fieldInfo in typeof(Markets).GetFields().ToList())
            {
                // For a static field, FieldInfo.GetValue ignores its object argument, so the
                // string passed has no effect and the field's own Market is returned. The parent's
                // ParentOldId is taken from that Market on the next line.
                var parentMarket = fieldInfo.GetValue("ParentOldId") as Market;
                var parentId = parentMarket.ParentOldId;
                // ids is copied to a new list for every field, and each field is tested on its
                // own.
                if (ids.ToList().Contains((int)parentId))
                {
                    // The field name is recorded, not the market. So fields parsed from the same
                    // code, such as ShanghaiStockA and USHA, become two separate entries when they
                    // match.
                    lists.Add($"Markets.{fieldInfo.Name}");
                }
            }
            return lists;
        }
    }
}
