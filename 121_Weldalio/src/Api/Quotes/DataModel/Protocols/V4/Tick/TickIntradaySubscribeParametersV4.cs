/*
 * Intraday tick subscription: hands a new IntradaySubscribeTickV4Operation and the intraday trade
 * class to the base.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
 
namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{ 
    internal class TickIntradaySubscribeParametersV4() : BaseTickSubscribeParametersV4(new IntradaySubscribeTickV4Operation(), TradeClassDefinition.Intraday);
 
}
