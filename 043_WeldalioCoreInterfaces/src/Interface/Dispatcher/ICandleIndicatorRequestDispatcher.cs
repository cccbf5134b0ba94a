/*
 * Dispatcher for candle-indicator data: it inherits the divide-parameter interfaces typed to
 * ICandleIndicatorQuoteParameters, fetches a list of parameters from an IDataCenter in one call,
 * and holds a settable ICandleIndicatorParser. Unlike the other dispatchers in this group, it
 * declares no IsEnable flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ICandleIndicatorRequestDispatcher : IDataDispatcher, ICandleIndicatorDivideParameters,
        IDivideParamters<ICandleIndicatorQuoteParameters>
    {
        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ICandleIndicatorQuoteParameters> dataModelList);

        ICandleIndicatorParser ParserOperation { get; set; }
    }
}
