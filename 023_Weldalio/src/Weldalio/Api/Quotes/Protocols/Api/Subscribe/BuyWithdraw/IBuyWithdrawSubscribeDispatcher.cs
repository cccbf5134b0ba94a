/*
 * Subscription side of buy withdraw data. DoSubScribe turns a list of tick quote parameters into
 * push jobs within a data center. The IDivideParamters base takes the same tick parameter type as
 * the buy withdraw request dispatcher, and IsEnable is settable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.BuyWithdraw
{
    public interface IBuyWithdrawSubscribeDispatcher: IDataDispatcher, IDivideParamters<Weldalio.Core.Interfaces.Model.ITickQuoteParameter>
    {

        bool IsEnable { get; set; }


        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList">订阅信息</param>
        /// <returns></returns>
        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList);
    }
}
