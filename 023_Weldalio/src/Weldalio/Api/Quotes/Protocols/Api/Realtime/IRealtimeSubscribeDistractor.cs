using System.Collections.Generic;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    /// <summary>
    /// Splits realtime subscribe models into the ones its server takes and starts their push jobs.
    /// </summary>
    public interface IRealtimeSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        IList<RealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList);

        IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<IRealtimeMarketModel> dataModelList);
    }
}
