/*
 * Names two market codes and tests whether a market string is exactly one of them.
 */
namespace Weldalio.Sdk.Biz.MainMarket
{
    public static class MainMarkets
    {
        public static readonly string Shanghai = "SH";
        public static readonly string ShenZhen = "SZ";
    }

    public static class MainMarketDomain
    {
        public static bool IsShanghaiShenZhen(string mainMarket)
        {
            // A null argument throws at Length.
            return mainMarket.Length == 2 && (mainMarket == MainMarkets.Shanghai || mainMarket == MainMarkets.ShenZhen);
        }
    }
}
