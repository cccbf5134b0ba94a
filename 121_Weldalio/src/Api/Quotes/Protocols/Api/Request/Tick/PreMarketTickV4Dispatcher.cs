/*
 * Pre-market tick V4 request dispatcher: reuses TickV4Dispatcher with the pre-market parameter
 * type and sets its owner id to the pre-market tick API id.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick;

/// <summary>
/// 盘前
/// </summary>
internal class PreMarketTickV4Dispatcher : TickV4Dispatcher<TickPreMarketSingleRequestParmetersV4>
{
    public PreMarketTickV4Dispatcher()
    {
        OwenerUId = ApiGuids.PreMarketTick;
    }
}
