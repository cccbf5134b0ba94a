/*
 * Maps a security to the quotation page that should show it and answers yes/no questions about it:
 * whether simulated ordering or replacement orders are forbidden, and which auction, trend-replay
 * and super-trade views its market supports. Most answers come from the security's market, with a
 * few checks on code patterns on top. Option data is held in a table built on first use from the
 * stock-link source, one entry per underlying market, listing each underlying with its options.
 * GetOptionTargetCode reads that table backwards to find an option's underlying.
 * FutureHelperCommandArg is a separate settings holder for a futures command.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Threading.Tasks;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Sdk
{
    public static class FutureHelper
    {
        /// <summary>
        /// 通过证券类别获取对应的模块页面名称
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static string GetPageNameBySecury(Security security)
        {
            // Bad input is logged and sent to the generic default page instead of throwing.
            if (Security.IsNullOrBad(security))
            {
                Logger.Error("GetPageNameBySecury security value IsNullOrBad ");
                return QuotationLayoutKeys.NewQuotationOrMarketDefault;
            }
            // One exact code is checked before the market table, so it gets its own page even if
            // its market is also mapped.
            if (security.ToString() == "URFI883900")
                return QuotationLayoutKeys.YesterdayUpperBlock;

            if (MarketToQuotationLayoutKey.TryGetValue(security.Market, out string viewKey))
            {
                // REITs is tested before OTC fund, so a security matching both gets the REITs
                // page. Both overrides run only for markets found in the table; otherwise the
                // table's page is kept.
                if (SecurityToBlock.instance.IsREITs(security))
                    viewKey = QuotationLayoutKeys.REITs;
                else if (security.IsOtcFund())
                    viewKey = QuotationLayoutKeys.OtcFund;

                return viewKey;
            }

            // Markets missing from the table still get the SHSZ page when IsDeafaultPage accepts
            // them; anything else falls to the generic default.
            if (MarketTypeExtension.IsDeafaultPage(security.Market))
            {
                return QuotationLayoutKeys.SHSZ;
            }
            return QuotationLayoutKeys.NewQuotationOrMarketDefault;
        }

        /// <summary>
        /// 通过证券判断是否支持下单、模拟下单（支持上证、深证期权，支持ETF期权）
        /// </summary>
        /// <param name="security"></param>
        /// <param name="convertSecurity"></param>
        /// <returns></returns>
        public static bool IsForbidQuamevikOrder(Security security, out Security convertSecurity)
        {
            // The out value starts as the input, so callers get the original security back unless
            // a main contract replaces it.
            convertSecurity = security;
            // Options are allowed here, so an option market is never reported forbidden by this
            // step.
            bool result = FutureHelper.IsForbidQuamevikOrder(security, true);

            // Only an allowed code containing 9999 is swapped for its main contract. If that
            // lookup gives a null or bad security, the order is forbidden and convertSecurity is
            // left holding that value.
            if (!result && security.Code.ToString().Contains("9999"))
            {
                convertSecurity = MainContractClass.Getinstance().GetMainSecurity(security);
                if (Security.IsNullOrBad(convertSecurity))
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// 检查期权是否支持下单或者模拟下单
        /// </summary>
        /// <param name="security"></param>
        /// <param name="allowOption"></param>
        /// <returns></returns>
        public static bool IsForbidQuamevikOrder(Security security, bool allowOption = true)
        {
            // True means forbidden: the market is not a pro-order futures market, or the code
            // contains 7777 or 8888, or it ends in LX0 to LX3. For example, a pro-order futures
            // code ending LX1 is forbidden, while one with none of these patterns is allowed.
            bool result = !security.Market.IsProOrderFuture()
                    || security.Code.ToString().Contains("7777")
                    || security.Code.ToString().EndsWith("LX3")
                    || security.Code.ToString().Contains("8888")
                    || security.Code.ToString().EndsWith("LX0")
                    || security.Code.ToString().EndsWith("LX1")
                    || security.Code.ToString().EndsWith("LX2");
            // With options not allowed the pattern result stands as is, so an option market that
            // is not also a pro-order futures market is forbidden.
            if (!allowOption)
            {
                return result;
            }
            // With options allowed, any pro-order option market is cleared, whatever the patterns
            // said.
            return result && !security.Market.IsProOrderOption();
        }

        /// <summary>
        /// 是否支持模拟替换单
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsForbidQuamevikReplace(Security security)
        {
            // True means replacement is forbidden: the market does not accept replace orders at
            // all, or it is an index-futures market whose code ends in LX0 to LX3. Other
            // index-future codes stay allowed.
            return !security.Market.IsReplaceFutures() || (security.Market.IsIndexFuture() //排除指数期货
                    && (security.Code.ToString().EndsWith("LX0")
                    || security.Code.ToString().EndsWith("LX1")
                    || security.Code.ToString().EndsWith("LX2")
                    || security.Code.ToString().EndsWith("LX3")));
        }


        /// <summary>
        /// 市场与行情模块页面的匹配关系
        /// </summary>
        public static Dictionary<Market, string> MarketToQuotationLayoutKey = new Dictionary<Market, string>()
        {
            {Markets.ShanghaiIndex,QuotationLayoutKeys.INDEX },
            {Markets.ShenzhenIndex,QuotationLayoutKeys.INDEX },
            {Markets.UZZI,QuotationLayoutKeys.INDEX },
            {Markets.JalsavanIndex,QuotationLayoutKeys.Block },
            {Markets.JalsavanTreeIndustry,QuotationLayoutKeys.Block },
            {Markets.ShanghaiFund,QuotationLayoutKeys.Fund },
            {Markets.ShenzhenFund,QuotationLayoutKeys.Fund },
            {Markets.UsaIndex,QuotationLayoutKeys.global },
            {Markets.HongkongIndex,QuotationLayoutKeys.global },
            {Markets.USKI,QuotationLayoutKeys.global },
            {Markets.UZKI,QuotationLayoutKeys.global },
            {Markets.IndexFuture, QuotationLayoutKeys.IndexFuture },
            {Markets.ShangHaiFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.DaLianFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.ZhengZhouFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.ForeignFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.UCTF, QuotationLayoutKeys.IndexFuture },
            {Markets.UNXF, QuotationLayoutKeys.IndexFuture },
            {Markets.UCXF, QuotationLayoutKeys.IndexFuture },
            {Markets.UMEF, QuotationLayoutKeys.IndexFuture },
            {Markets.SpecialFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.LondonIce, QuotationLayoutKeys.IndexFuture },
            {Markets.PreciousMetal, QuotationLayoutKeys.IndexFuture },
            {Markets.DLOption,QuotationLayoutKeys.IndexFuture },
            {Markets.ZZOption,QuotationLayoutKeys.IndexFuture },
            {Markets.SHOption,QuotationLayoutKeys.IndexFuture },
            {Markets.SHANGFOption,QuotationLayoutKeys.IndexFuture },
            {Markets.SHENFOption,QuotationLayoutKeys.IndexFuture },
            {Markets.IndexOption,QuotationLayoutKeys.IndexFuture },
            {Markets.CommodityIndex,QuotationLayoutKeys.IndexFuture },
            {Markets.HongkongStock,QuotationLayoutKeys.hongkong },
            {Markets.HongkongStockG,QuotationLayoutKeys.hongkong },
            {Markets.HongkongW,QuotationLayoutKeys.hongkong },
            {Markets.HongkongD,QuotationLayoutKeys.hongkong },
            {Markets.HongkongB,QuotationLayoutKeys.hongkong },
            {Markets.HongkongFund,QuotationLayoutKeys.hongkong },
            {Markets.USKM,QuotationLayoutKeys.HSGT },
            {Markets.USKG,QuotationLayoutKeys.HSGT },
            {Markets.UZKM,QuotationLayoutKeys.HSGT },
            {Markets.USKT, QuotationLayoutKeys.HSGT },
            {Markets.UZKT, QuotationLayoutKeys.HSGT },
            {Markets.UsaAmes, QuotationLayoutKeys.USA },
            {Markets.UsaNasdaqQ, QuotationLayoutKeys.USA },
            {Markets.UsaNasdaqS, QuotationLayoutKeys.USA },
            {Markets.UsaNyse, QuotationLayoutKeys.USA },
            {Markets.UsaUnyc, QuotationLayoutKeys.USA },
            {Markets.UKQBYG, QuotationLayoutKeys.UK },
            {Markets.HongKongFutures, QuotationLayoutKeys.IndexFuture },
            {Markets.HongKongFuturesIndex, QuotationLayoutKeys.IndexFuture },
            {Markets.HongKongFuturesInterestRate, QuotationLayoutKeys.IndexFuture },
            {Markets.HongKongFuturesStock, QuotationLayoutKeys.IndexFuture },
            {Markets.HongKongFuturesOtherMarket, QuotationLayoutKeys.IndexFuture },
            {Markets.foreign_exchange,QuotationLayoutKeys.Exchange },
            {Markets.BasicForeignExchange, QuotationLayoutKeys.Exchange },
            {Markets.RegularForeignExChange, QuotationLayoutKeys.Exchange },
            {Markets.ReverseForeignExchange, QuotationLayoutKeys.Exchange },
            {Markets.CrossForeignExchange, QuotationLayoutKeys.Exchange },
            {Markets.ShangHaiGold,QuotationLayoutKeys.GoldSpot },
            {Markets.ShanghaiBond,QuotationLayoutKeys.Bonds },
            {Markets.ShenzhenBond,QuotationLayoutKeys.Bonds },
            {Markets.USTD,QuotationLayoutKeys.Bonds },
            {Markets.NewThreeBoardA,QuotationLayoutKeys.NewThreeBoard },
            {Markets.NewThreeBoardB,QuotationLayoutKeys.NewThreeBoard },
            {Markets.USTM,QuotationPageKeys.USTM },
            {Markets.NewThreeBoardT,QuotationLayoutKeys.NewThreeBoardT },
            {Markets.NewThreeBoardIndex,QuotationLayoutKeys.INDEX },
            {Markets.ShenWanIndex, QuotationLayoutKeys.FuturesIndex},

        };

        //期货期权 市场映射
        public static Dictionary<Market, Market> OptionMarketDic = new Dictionary<Market, Market>
        {
            { Markets.ShanghaiFund,Markets.SHANGFOption },
            { Markets.ShenzhenFund,Markets.SHENFOption },
            { Markets.USHI,Markets.IndexOption },
            { Markets.ShangHaiFutures,Markets.SHOption },
            { Markets.DaLianFutures,Markets.DLOption },
            { Markets.ZhengZhouFutures,Markets.ZZOption },
        };

        /// <summary>
        /// Stock-link keys handed to StockLinkClass, one per underlying market. InitOption indexes
        /// this with its market, so a market missing here makes it throw KeyNotFoundException. The
        /// keys match OptionMarketDic and the six markets GetOptionDic loads.
        /// </summary>
        private static Dictionary<Market, string> _stocklinkMarketDic = new Dictionary<Market, string>
        {
            { Markets.ShanghaiFund,"Stock_16_F_SO"},
            { Markets.ShenzhenFund,"Stock_32_F_SO"},
            { Markets.USHI,"Stock_16_X_IO"},
            { Markets.ShangHaiFutures,"Stock_64_C_SO"},
            { Markets.DaLianFutures,"Stock_64_C_DO"},
            { Markets.ZhengZhouFutures,"Stock_64_C_ZO"},
        };

        /// <summary>
        /// Built on first use by GetOptionDic, keyed by underlying market, then by each underlying
        /// security, giving the option securities listed for it. An empty table means it has not
        /// been built yet.
        /// </summary>
        private static Dictionary<Market, Dictionary<Security, List<Security>>> _optionDic = new Dictionary<Market, Dictionary<Security, List<Security>>>();
        /// <summary>
        /// 获取期权关系表
        /// </summary>
        /// <returns></returns>
        public static Dictionary<Market, Dictionary<Security, List<Security>>> GetOptionDic()
        {
            // The table is built only while empty. InitOption uses Add, so running it again for a
            // market already present would throw.
            if (_optionDic.Count == 0)
            {
                // Each market loaded here must have entries in both _stocklinkMarketDic and
                // OptionMarketDic.
                InitOption(Markets.ShanghaiFund);
                InitOption(Markets.ShenzhenFund);
                InitOption(Markets.USHI);
                InitOption(Markets.ShangHaiFutures);
                InitOption(Markets.DaLianFutures);
                InitOption(Markets.ZhengZhouFutures);
            }
            return _optionDic;
        }

        private static void InitOption(Market market)
        {
            // Each link entry's key is an underlying code, and its value is a comma-separated list
            // of pairs split on ':'. Only the second part of a pair is used, as the option code in
            // the mapped option market. For example, for ShanghaiFund the value "a:10001,b:10002"
            // yields two SHANGFOption securities with codes 10001 and 10002.
            Dictionary<Security, List<Security>> tempDic = new Dictionary<Security, List<Security>>();
            foreach (var kvp in StockLinkClass.get_instance().GetStockLink(_stocklinkMarketDic[market]))
            {
                // Underlyings with a blank value are skipped entirely, so they never appear as
                // keys.
                if (!string.IsNullOrWhiteSpace(kvp.Value))
                {
                    List<Security> tempSecurityList = new List<Security>();
                    foreach (var codeMarket in kvp.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] tempKv = codeMarket.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        // Pairs that do not split into exactly two parts are dropped without
                        // notice.
                        if (tempKv.Length == 2 && OptionMarketDic.ContainsKey(market))
                        {
                            tempSecurityList.Add(new Security(OptionMarketDic[market], tempKv[1]));
                        }
                    }

                    // Dictionary.Add throws if two link entries build equal underlying securities.
                    tempDic.Add(new Security(market, kvp.Key), tempSecurityList);
                }
            }

            _optionDic.Add(market, tempDic);
        }

        public static Security GetOptionTargetCode(Security opSecurity)
        {
            // Builds the table on first use, so callers need not call GetOptionDic first.
            if (_optionDic.Count == 0)
            {
                GetOptionDic();
            }

            Security target = Security.BadSecurity;
            // Reverse lookup in OptionMarketDic: finds the underlying market whose option market
            // equals this security's market.
            var market = OptionMarketDic.FirstOrDefault(x => x.Value.Equals(opSecurity.Market));
            if (!market.Key.IsBad && !market.Value.IsBad)
            {
                // Every underlying is scanned without stopping, so if several list the same
                // option, the last one enumerated becomes the target. BadSecurity is returned when
                // none list it.
                foreach (var item in _optionDic[market.Key])
                {
                    var find = item.Value.Find(x => x.Equals(opSecurity));
                    if (find != null && !Security.IsNullOrBad(find))
                    {
                        target = item.Key;
                    }
                }
            }

            return target;
        }

        public static async Task<string> GetQuamevikOrderCode(Security security)
        {
            string code = security.Code.ToString();
            // Option markets take their order code from the name cache, which is awaited; every
            // other market uses the plain code text.
            if (security.Market.IsProOrderOption())
            {
                //期权UDF：从代码转证券名
                code = await StockNameCache.instance.AsyncGetOptionCodeByKey(security);
            }

            return code;
        }

        /// <summary>
        /// Extension method; null or bad securities never support auction.
        /// </summary>
        public static bool IsAuctionSupportedBySecurity(this Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return false;
            }

            // Accepted are the Shanghai/Shenzhen A, B and related stock markets, any security in
            // the index list, the Jalsavan index and industry markets, Hong Kong stocks, any fund
            // market, Shanghai and Shenzhen bonds, and USTM.
            if (security.Market.IsOneOf(
                Markets.ShanghaiStockA,
                Markets.ShanghaiStockB,
                Markets.ShanghaiRisk,
                Markets.ShenzhenStockA,
                Markets.ShenzhenStockB,
                Markets.StockOff,
                Markets.QuitArrange)
                || SecurityExtension.GetSecurityIndexList().Contains(security)
                || security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry)
                || security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG)
                || security.Market.IsOneOfFund()
                || security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond)
                || security.Market.IsOneOf(Markets.USTM))
            {
                return true;
            }

            return false;
        }

        public static bool IsHistoryAuctionSupportedBySecurity(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return false;
            }

            // The history variant also accepts ShanghaiCDR but leaves out the Jalsavan markets and the
            // index list.
            if (security.Market.IsOneOf(
                Markets.ShanghaiStockA,
                Markets.ShanghaiStockB,
                Markets.ShanghaiRisk,
                Markets.ShenzhenStockA,
                Markets.ShenzhenStockB,
                Markets.StockOff,
                Markets.ShanghaiCDR,
                Markets.QuitArrange)
                || security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG)
                || security.Market.IsOneOfFund()
                || security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond)
                || security.Market.IsOneOf(Markets.USTM))

            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否需要显示收盘集合竞价。
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsSupportShowCloseAuction(Security security)
        {
            // Inverted compared with the other checks: it lists the markets that hide the closing
            // auction and returns true for everything else, including a null or bad security.
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(
                Markets.USTM,
                Markets.JalsavanIndex,
                Markets.ShanghaiBond,
                Markets.ShanghaiFund,
                Markets.JalsavanIndex,
                Markets.JalsavanTreeIndustry))
            {
                return false;
            }

            return true;
        }

        public static bool IsSupportTrendReplay(this Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return false;
            }

            // Same stock, fund, bond and USTM markets as the auction check, but without the index
            // list, the Jalsavan markets or Hong Kong.
            if (security.Market.IsOneOf(
                Markets.ShanghaiStockA,
                Markets.ShanghaiStockB,
                Markets.ShanghaiRisk,
                Markets.ShenzhenStockA,
                Markets.ShenzhenStockB,
                Markets.StockOff,
                Markets.QuitArrange)
                || security.Market.IsOneOfFund()
                || security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond)
                || security.Market.IsOneOf(Markets.USTM))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断品种是否支持超级交易(该函数理论上不准确，是根据文档的来的)
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsSupportSuperTrade(Security security)
        {
            // No null or bad check is done, so the caller must pass a security whose Market can be
            // read. The answer depends on the market alone, never on the code.
            return security.Market.IsOneOf(
                Markets.ShanghaiStockA,
                Markets.ShanghaiStockB,
                Markets.ShanghaiRisk,
                Markets.StockOff,
                Markets.ShenzhenStockA,
                Markets.ShenzhenStockB,
                Markets.QuitArrange,
                Markets.USTM,
                Markets.ShanghaiFund,
                Markets.ShenzhenFund,
                Markets.ShanghaiBond,
                Markets.ShenzhenBond
                );
        }
    }

    /// <summary>
    /// Plain settings holder for a futures command. CommandType defaults to SendMessage and
    /// MessageArg starts as an empty array rather than null.
    /// </summary>
    public class FutureHelperCommandArg
    {
        /// <summary>
        /// 命令的类型
        /// </summary>
        public FutureCommandType CommandType { get; set; } = FutureCommandType.SendMessage;


        public EventTypes EventType { get; set; }

        public Action<object> EventAction { get; set; }

        public CommandMessageType MessageType { get; set; }

        public object[] MessageArg { get; set; } = new object[] { }; 
    }
}
