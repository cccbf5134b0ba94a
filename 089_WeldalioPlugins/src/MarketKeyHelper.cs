/*
 * Maps a security to a market key string for lookups such as the key statistics config. The checks
 * run in a fixed order, the first match wins, and anything that matches none gives
 * "UnspecifiedMarket".
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public class MarketKeyHelper
    {
        /// <summary>
        /// Order matters. A Markets.USTM security gets "SHSZ" before the index check is reached,
        /// and a security that is both an ETF fund and an LGT ETF gets "AStockFund", not
        /// "AStockETF".
        /// </summary>
        public static string GetMarketKey(Security security)
        {
            // The market-based checks test IsNullOrBad first; the SecurityToBlock checks get the
            // security as passed.
            if (!Security.IsNullOrBad(security))
            {
                if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOf(Markets.USTM))
                {
                    return "SHSZ";
                }
            }
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.JalsavanIndex, Markets.USHI, Markets.ShenzhenIndex, Markets.JalsavanTreeIndustry))
            {
                return "AStockIndex";
            }
            // All four fund kinds share the one "AStockFund" key.
            if (SecurityToBlock.instance.IsETFFund(security) || SecurityToBlock.instance.IsHSCloseFund(security)
                || SecurityToBlock.instance.IsLofsFund(security) || SecurityToBlock.instance.IsT0EtfSecurity(security))
            {
                return "AStockFund";
            }
            if (SecurityToBlock.instance.IsLGTXTJJSecurity(security) || SecurityToBlock.instance.IsLGTETFSecurity(security))
            {
                return "AStockETF";
            }
            if (SecurityToBlock.instance.IsAnyKZZSecurity(security))
            {
                return "AStockKeZhuanBond";
            }
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond))
            {
                return "AStockBonds";
            }
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG))
            {
                return "HKStock";
            }
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaUnyc, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
            {
                return "USAStock";
            }
            if (!Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.UsaIndex, Markets.UFIK, Markets.SpecialFutures, Markets.UFIA, Markets.HongkongJalsavanIndex))
            {
                return "GlobalIndex";
            }
            if (SecurityToBlock.instance.IsHKIndexSecurity(security))
            {
                return "HKIndex";
            }
            if (SecurityToBlock.instance.IsHKETFSecurity(security))
            {
                return "HKETF";
            }
            // The fallback also covers null or bad securities that pass none of the checks.
            return "UnspecifiedMarket";
        }

    }
}
