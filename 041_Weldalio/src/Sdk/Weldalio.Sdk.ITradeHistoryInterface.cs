/*
 * Trade interface variant that adds a settable flag for showing the last trade.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface ITradeHistoryInterface : ITradeInterface
    {
        bool IsShowLastTrade { set; get; }
    }
}
