/*
 * Candle subscription dispatcher: DoSubScribe takes a data center and a list of candle quote
 * parameters and returns a list of push jobs; the parameter-dividing base works on the same
 * parameter type, and IsEnable is settable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    public interface ICandleSubscribeDispatcher : IDataDispatcher
                                        , IDivideParamters<ICandleQuoteParameters>
    {
        bool IsEnable { get; set; }

        List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList);
    }
}
