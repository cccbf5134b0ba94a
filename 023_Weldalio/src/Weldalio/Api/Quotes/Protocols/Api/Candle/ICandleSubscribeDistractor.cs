using System.Collections.Generic;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    /// <summary>
    /// Splits candle subscribe models into the ones its server takes and starts their push jobs.
    /// </summary>
    public interface ICandleSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        List<ICandleSubscribeParam> GetRequestParam(IList<ICandleMarketSubscribeModel> dataModelList);

        List<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<ICandleMarketSubscribeModel> dataModelList);
    }
}
