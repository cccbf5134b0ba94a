using System.Collections.Generic;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Tick
{
    /// <summary>
    /// Splits tick subscribe models into the ones its server takes and starts their push jobs.
    /// </summary>
    public interface ITickSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        IList<ITickSubscribeParam> GetRequestParam(IList<ITickMarketSubscribeModel> dataModelList);

        IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<ITickMarketSubscribeModel> dataModelList);
    }
}
