/*
 * Dispatcher for order-by-order data: it inherits the divide-parameter interfaces typed to
 * IOrderQuoteParameter, but GetDataAsync takes one parameter and returns one response message. It
 * holds a settable IOrderReplyParser and an IsEnable flag.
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
    public interface IOrderRequestDispatcher : IDataDispatcher, IOrderDivideParameters,
        IDivideParamters<IOrderQuoteParameter>
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IOrderQuoteParameter dataModel);

        IOrderReplyParser ParserOperation { get; set; }
    }
}
