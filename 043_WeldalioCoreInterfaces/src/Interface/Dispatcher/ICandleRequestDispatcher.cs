/*
 * Dispatcher for candle data: it inherits the divide-parameter interfaces typed to
 * ICandleQuoteParameters and fetches a list of them from an IDataCenter in one call, returning a
 * list of response messages. An ICandleParser can be set, and IsEnable switches the dispatcher on
 * or off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Interface.Param;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ICandleRequestDispatcher : IDataDispatcher, ICandleDivideParameters,
        IDivideParamters<ICandleQuoteParameters>
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ICandleQuoteParameters> dataModelList);

        ICandleParser ParserOperation { get; set; }
    }
}
