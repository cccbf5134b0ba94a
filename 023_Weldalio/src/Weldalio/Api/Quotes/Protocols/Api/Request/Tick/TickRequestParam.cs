/*
 * Carries two lists of tick market models, RequstModels and UnRequstModels, each starting empty;
 * the tick distractors here add only to RequstModels.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick
{
   public class TickRequestParam : ITickRequestParam
    {
        public IList<ITickMarketModel> RequstModels { get; set; } = new List<ITickMarketModel>();
        public IList<ITickMarketModel> UnRequstModels { get; set; } = new List<ITickMarketModel>();
    }
}
