/*
 * Ties the post-market tick V4 parameter type to the shared TickV4Dispatcher logic. Its only
 * behaviour of its own is setting the owner id to the post-market tick id when it is constructed.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick
{
    class PostMarketTickV4Dispatcher : TickV4Dispatcher<TickPostMarketSingleRequestParmetersV4V4>
    {
        public PostMarketTickV4Dispatcher()
        {
            OwenerUId = ApiGuids.PostMarketTick;
        }
    }
}
