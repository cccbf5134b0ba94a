/*
 * Defines the two trade directions, buy and sell, as an enum.
 */
namespace module
{
    public enum TradingType
    {
        /// <summary>
        /// Buy is value 0, so an unset TradingType defaults to Buy.
        /// </summary>
        Buy,
        Sell,
    }
}
