/*
 * Carries two lists of candle market models, RequstModels and UnRequstModels, each starting as an
 * empty list so callers can add to them without a null check.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
    public class CandleRequestParam : ICandleRequestParam
    {
        public IList<ICandleMarketModel> RequstModels { get; set; } = new List<ICandleMarketModel>();
        public IList<ICandleMarketModel> UnRequstModels { get; set; } = new List<ICandleMarketModel>();
    }
}
