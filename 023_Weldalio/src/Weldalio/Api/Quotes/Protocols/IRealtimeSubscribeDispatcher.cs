/*
 * Realtime quote subscription contract. It joins the data dispatcher, the realtime parameter
 * dividing and the generic dividing of realtime quote parameters. DoSubScribe returns push jobs
 * for a list of those parameters within a data center. Every type is written with its full
 * namespace, so only the Param namespace is imported.
 */
using Weldalio.Core.Interfaces.Interface.Param;

namespace Weldalio.Api.Quotes.Protocols
{
    public interface IRealtimeSubscribeDispatcher: Weldalio.Core.Interfaces.Dispatcher.IDataDispatcher, Weldalio.Core.Interfaces.Dispatcher.IRealtimeDivideParameters, IDivideParamters<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>
    {
        bool IsEnable { get; set; }

        /// <summary>
        /// 实时行情订阅
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList"></param>
        System.Collections.Generic.IList<Weldalio.Core.Protocols.DataPushJob> DoSubScribe(Weldalio.Core.DataCenter dataCenter, System.Collections.Generic.IList<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> dataModelList);
    }
}
