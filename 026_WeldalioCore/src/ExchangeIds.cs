namespace Weldalio.Core
{
    /// <summary>
    /// The futures exchange ids by the names BlockExtension gives them: 055's Exchange ids, with the
    /// gold-exchange block taking the id that 068's block helper gives it, and "" for no exchange.
    /// </summary>
    public static class ExchangeIds
    {
        public static readonly string shanghai_futures = Exchange.ShanghaiFutureExchangeId;
        public static readonly string ShangHaiEngeryTrust = Exchange.ShanghaiEngeryExchangeId;
        public static readonly string dalian_futures = Exchange.DaLianFutureExchangeId;
        public static readonly string zhengzhou_futures = Exchange.ZhengzhouFutureExchangeId;
        public static readonly string SHGoldExchange = Exchange.ChinaFinanceExchangeId;
        public static readonly string empty = string.Empty;
    }
}
