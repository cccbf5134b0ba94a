/*
 * Maps underlying markets to their option markets and builds a cache from each underlying security
 * to the option securities linked to it, read from StockLinkClass entries. GetOptionDic fills the
 * shared _optionDic once for the six listed markets. GetOptionTargetCode triggers that fill when
 * needed, then searches the cache in reverse, from an option to its underlying.
 * IsForbidQuamevikOrder flags securities by their market or by patterns in their code.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    public static class FutureProHelper
    {
        /// <summary>
        /// InitOption looks each market up here and in _stocklinkMarketDic, so the two dictionaries
        /// should keep the same keys.
        /// </summary>
        public static Dictionary<Market, Market> OptionMarketDic = new Dictionary<Market, Market> {
            {Markets.ShanghaiFund,Markets.SHANGFOption },
            {Markets.ShenzhenFund, Markets.SHENFOption},
            {Markets.USHI,Markets.IndexOption },
            {Markets.ShangHaiFutures,Markets.SHOption },
            {Markets.DaLianFutures,Markets.DLOption },
            {Markets.ZhengZhouFutures,Markets.ZZOption }
        };


        /// <summary>
        /// Supplies the StockLinkClass lookup key for each underlying market; a market missing here
        /// makes InitOption throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Market, string> _stocklinkMarketDic = new Dictionary<Market, string> {
            {Markets.ShanghaiFund,"Stock_16_F_SO" },
            {Markets.ShenzhenFund,"Stock_32_F_SO" },
            {Markets.USHI,"Stock_16_X_IO" },
            {Markets.ShangHaiFutures,"Stock_64_C_SO" },
            {Markets.DaLianFutures,"Stock_64_C_DO" },
            {Markets.ZhengZhouFutures,"Stock_64_C_ZO" }
        };

        /// <summary>
        /// Filled on first use; an empty dictionary means nothing has been loaded yet.
        /// </summary>
        private static Dictionary<Market, Dictionary<Security, List<Security>>> _optionDic = new Dictionary<Market, Dictionary<Security, List<Security>>>();
        public static bool IsForbidQuamevikOrder(Security security)
        {
            // Returns true when the market is CommodityIndex, the code contains 7777, 8888 or
            // 9999, or the code ends with LX0 to LX3; for example, a code ending "LX2" gives true.
            if (!security.Market.IsOneOf(Markets.CommodityIndex) &&
                !security.Code.ToString().Contains("7777") &&
                !security.Code.ToString().Contains("8888") &&
                !security.Code.ToString().Contains("9999") &&
                !security.Code.ToString().EndsWith("LX0") && !security.Code.ToString().EndsWith("LX1") && !security.Code.ToString().EndsWith("LX2") && !security.Code.ToString().EndsWith("LX3"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static Dictionary<Market, Dictionary<Security, List<Security>>> GetOptionDic()
        {
            // InitOption adds each market with Add, so running it twice would throw on a duplicate
            // key; this guard loads only while the cache is empty.
            if (_optionDic.Count == 0)
            {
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
            Dictionary<Security, List<Security>> itemDic = new Dictionary<Security, List<Security>>();
            foreach (var item in StockLinkClass.get_instance().GetStockLink(_stocklinkMarketDic[market]))
            {
                // An entry with a blank value is skipped, so that underlying gets no key in the
                // cache.
                if (!string.IsNullOrWhiteSpace(item.Value))
                {
                    List<Security> securityList = new List<Security>();
                    // The value holds comma-separated pairs; "a:X,b:Y" yields option codes X and Y
                    // in the mapped option market, keeping only the part after each colon.
                    foreach (var list in item.Value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] opArray = list.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                        // A pair that does not split into exactly two non-empty parts is dropped.
                        if (opArray.Length == 2 && OptionMarketDic.ContainsKey(market))
                        {
                            securityList.Add(new Security(OptionMarketDic[market], opArray[1]));
                        }
                    }
                    itemDic.Add(new Security(market, item.Key), securityList);
                }
            }
            _optionDic.Add(market, itemDic);
        }

        public static Security GetOptionTargetCode(Security opSecurity)
        {
            if (_optionDic.Count == 0)
            {
                GetOptionDic();
            }
            Security security = Security.BadSecurity;
            var kv = OptionMarketDic.FirstOrDefault(x => x.Value.Equals(opSecurity.Market));
            if (!kv.Key.IsBad)
            {
                if (!kv.Value.IsBad)
                {
                    // Every underlying is scanned without stopping, so an option listed under
                    // several underlyings resolves to the last one enumerated; with no match,
                    // BadSecurity is returned.
                    foreach (var item in _optionDic[kv.Key])
                    {
                        var op = item.Value.Find(x => x.Equals(opSecurity));
                        if (!Security.IsNullOrBad(op))
                        {
                            security = item.Key;
                        }
                    }
                }
            }
            return security;
        }
    }
}
