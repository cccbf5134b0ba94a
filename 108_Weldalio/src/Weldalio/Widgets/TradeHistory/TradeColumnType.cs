/*
 * Internal enum naming the trade-history columns: time, value and count.
 */
namespace Weldalio.Widgets.TradeHistory
{
    internal enum TradeColumnType
    {
        time,
        value,
        count
    }
}
