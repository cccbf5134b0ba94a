/*
 * Holds the identifier strings of five futures exchanges as static readonly fields, shared by
 * every caller.
 */
namespace Weldalio.Core
{
    public sealed class Exchange
    {
        public static readonly string ShanghaiFutureExchangeId = "SHFE";
        public static readonly string DaLianFutureExchangeId = "DCE";
        public static readonly string ZhengzhouFutureExchangeId = "CZCE";
        public static readonly string ChinaFinanceExchangeId = "CFFEX";
        public static readonly string ShanghaiEngeryExchangeId = "INE";
    }
}
