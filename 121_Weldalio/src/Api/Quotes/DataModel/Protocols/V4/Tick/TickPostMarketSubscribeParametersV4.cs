/*
 * Post-market tick subscription: passes a new PostMarketSubscribeTickV4Operation and the
 * post-market trade class to the base, which builds the shared key.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{
    internal class TickPostMarketSubscribeParametersV4() : BaseTickSubscribeParametersV4(new PostMarketSubscribeTickV4Operation(), TradeClassDefinition.PostMarket), ISubscribeV4, ITradeClassHolder;
     
}
