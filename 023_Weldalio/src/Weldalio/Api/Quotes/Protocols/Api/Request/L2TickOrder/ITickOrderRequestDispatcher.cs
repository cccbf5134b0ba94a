/*
 * Request dispatcher for tick order data, with the same shape as the withdraw request dispatchers.
 * GetDataAsync takes one tick quote parameter set and a data center and completes with a response
 * message. ParserOperation holds a settable tick parser, and the parameter-dividing base shares
 * that tick parameter type. The owner id, name and IsEnable are settable.
 */
using System;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.L2TickOrder
{
    public interface ITickOrderRequestDispatcher: IDataDispatcher, IDivideParamters<ITickQuoteParameter>
    {

        bool IsEnable { get; set; }

        /// <summary>
        /// 分时数据解析处理实例
        /// </summary>
        ITickParser ParserOperation { get; set; }

        Guid OwenerUId { get; set; }

        string Name { get; set; }


        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>统一响应的消息</returns>
        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter);
    }
}
