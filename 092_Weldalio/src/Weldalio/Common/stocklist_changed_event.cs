/*
 * A handler delegate taking a sender and stocklist_changed_args, and the chart_family kinds
 * numbered from zero.
 */
namespace Weldalio.Common
{
    public delegate void stocklist_changed_handler(object e, stocklist_changed_args args);

    public enum chart_family
    {
        trend,
        candle,
        tick,
        money_effect,
        big_trade,
        strength,
        offshore_funds,
        invest,
        hlz,
        trade,
        zdjs,
    }
    
}
