/*
 * Request dispatcher for bid/ask 500 rank data. GetDataAsync sends one realtime quote parameter
 * set through the given data center and completes with a response message. ParserOperation exposes
 * a settable rank parser. The IDivideParamters base works on the same parameter type that
 * GetDataAsync takes, and the owner id, name and enable switch are plain settable properties.
 */
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using System;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.BidAsk500Rank
{
    public interface IBidAsk500RankRequestDispatcher: IDataDispatcher, IDivideParamters<IRealtimeQuoteParameters>
    {

        bool IsEnable { get; set; }

        /// <summary>
        /// 分时数据解析处理实例
        /// </summary>
        IRankParser ParserOperation { get; set; }

        Guid OwenerUId { get; set; }

        string Name { get; set; }


        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>统一响应的消息</returns>
        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IRealtimeQuoteParameters parameter);
    }
}
