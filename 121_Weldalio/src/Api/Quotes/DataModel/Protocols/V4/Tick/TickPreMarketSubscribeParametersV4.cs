/*
 * Pre-market tick subscription: passes a new PreMarketSubscribeTickV4Operation and the pre-market
 * trade class to the base, which builds the shared key.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{
    internal class TickPreMarketSubscribeParametersV4() : BaseTickSubscribeParametersV4(new PreMarketSubscribeTickV4Operation(), TradeClassDefinition.PreMarket), ISubscribeV4, ITradeClassHolder;
}
