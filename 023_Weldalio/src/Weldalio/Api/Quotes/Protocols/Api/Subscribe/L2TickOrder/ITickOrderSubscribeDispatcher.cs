/*
 * Tick order subscription dispatcher: DoSubScribe turns a list of tick quote parameters into push
 * jobs in a data center, and the parameter-dividing base shares that type.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.L2TickOrder
{
    public interface ITickOrderSubscribeDispatcher : IDataDispatcher, IDivideParamters<ITickQuoteParameter>
    {

        bool IsEnable { get; set; }

        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList);
    }
}
