/*
 * Exposes exchange identifiers as static strings, each read once from ConfigKeys when the type
 * initializes.
 */
namespace Weldalio.Core
{
    public sealed class Exchange
    {
        public Exchange()
        {
        }

        /// <summary>
        /// These are readonly, so later changes to ConfigKeys values are not reflected here.
        /// </summary>
        public static readonly string ShanghaiFutureExchangeId = ConfigKeys.ShanghaiFutureExchange();

        public static readonly string DaLianFutureExchangeId = ConfigKeys.DaLianFutureExchange();

        public static readonly string ZhengzhouFutureExchangeId = ConfigKeys.ZhengzhouFutureExchange();

        public static readonly string ChinaFinanceExchangeId = ConfigKeys.ChinaFinanceExchange();

        public static readonly string ShanghaiEngeryExchangeId = ConfigKeys.ShanghaiEnergyExchange();
    }
}
