/*
 * Subscription side of bid/ask 500 rank data. DoSubScribe turns a list of realtime quote
 * parameters into push jobs within a data center. Its IDivideParamters base shares that parameter
 * type, which matches the bid/ask 500 rank request dispatcher, and IsEnable is settable.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.BidAsk500Rank
{
    public interface IBidAsk500RankSubscribeDispatcher: IDataDispatcher, IDivideParamters<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>
    {

        bool IsEnable { get; set; }


        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList">订阅信息</param>
        /// <returns></returns>
        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList);
    }
}
