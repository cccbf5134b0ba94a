using System.Collections.Generic;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Trend
{
    /// <summary>
    /// Splits trend subscribe models into the ones its server takes and starts their push jobs.
    /// </summary>
    public interface ITrendSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        IList<ITrendSubscribeParam> GetRequestParam(IList<ITrendMarketSubscribeModel> dataModelList);

        IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<ITrendMarketSubscribeModel> dataModelList);
    }
}
