/*
 * Post-market tick V4 request dispatcher: reuses TickV4Dispatcher with the post-market parameter
 * type and sets its owner id to the post-market tick API id.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick;

/// <summary>
/// 盘后
/// </summary>
internal class PostMarketTickV4Dispatcher : TickV4Dispatcher<TickPostMarketSingleRequestParmetersV4V4>
{
    public PostMarketTickV4Dispatcher()
    {
        OwenerUId = ApiGuids.PostMarketTick;
    }
}
