/*
 * Dispatcher for tick data: it inherits the divide-parameter interfaces typed to
 * ITickQuoteParameter, yet GetDataAsync takes one parameter and returns one response message. It
 * holds a settable ITickParser and an IsEnable flag.
 */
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
    public interface ITickMarketRequestDispatcher : IDataDispatcher, ITickDivideParameters,
        IDivideParamters<ITickQuoteParameter>
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter);

        ITickParser ParserOperation { get; set; }
    }
}
