/*
 * Defines the pre-market tick dispatcher. It reuses the generic tick dispatcher with
 * SingleTickPreMarketRequest and differs from it only by the owner id it sets.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using KlineRequests;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Snapshots
{
    /// <summary>
    /// 盘前 tick
    /// </summary>
    class PreMarketTickSource : TickQuoteDispatcher<SingleTickPreMarketRequest>
    {
        public PreMarketTickSource()
        {
            // This is the only state the constructor sets, and the class adds no members, so all
            // request handling comes from the base dispatcher.
            OwenerUId = ApiGuids.PreMarketTick;
        }
    }
}
