/*
 * Binds the shared V4 tick dispatch logic to the intraday single-request tick parameters.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class IntradayTickV4Dispatcher : TickV4Dispatcher<TickIntradaySingleRequestParmetersV4>
    {
    }
}
