/*
 * Specialises the generic V4 tick dispatcher for intraday ticks: every tick request model it
 * builds is a new TickIntradaySingleRequestParmetersV4, and all other behaviour comes from
 * TickV4Dispatcher.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols
{
    class IntradayTickV4Dispatcher : TickV4Dispatcher<TickIntradaySingleRequestParmetersV4>
    {
        
    }
}
