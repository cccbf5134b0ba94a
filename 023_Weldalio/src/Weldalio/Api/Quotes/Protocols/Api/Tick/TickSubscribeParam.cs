/*
 * Holds the result of splitting a tick subscription, with models to send in RequstModels and
 * models left out in UnRequstModels; both start as empty lists, so callers can add to them without
 * null checks.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Tick
{
    using System.Collections.Generic;
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Interfaces.Distractor;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Protocols;

    public class TickSubscribeParam : ITickSubscribeParam
    {
        public IList<ITickMarketSubscribeModel> RequstModels { get; set; } = new List<ITickMarketSubscribeModel>();

        public IList<ITickMarketSubscribeModel> UnRequstModels { get; set; } = new List<ITickMarketSubscribeModel>();
    }
}
