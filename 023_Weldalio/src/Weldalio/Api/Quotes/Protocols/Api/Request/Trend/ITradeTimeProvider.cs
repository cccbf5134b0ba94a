/*
 * Gives a security's trade time span for a given trade class.
 */
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    public interface ITradeTimeProvider
    {

        TradeTimeSpan GetTradeTimeSpan(Security security, TradeClass tradeClass);
    }
}
