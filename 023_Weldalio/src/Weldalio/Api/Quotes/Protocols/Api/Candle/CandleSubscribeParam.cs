/*
 * Carries the result of splitting candle subscriptions: RequstModels holds models to request and
 * UnRequstModels those left out; both lists start empty, so callers can add without null checks.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    public class CandleSubscribeParam : ICandleSubscribeParam
    {
        public IList<ICandleMarketSubscribeModel> RequstModels { get; set; } = new List<ICandleMarketSubscribeModel>();

        public IList<ICandleMarketSubscribeModel> UnRequstModels { get; set; } = new List<ICandleMarketSubscribeModel>();
    }
}
