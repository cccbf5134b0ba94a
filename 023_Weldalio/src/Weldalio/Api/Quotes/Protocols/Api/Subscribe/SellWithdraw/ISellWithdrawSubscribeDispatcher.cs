/*
 * Subscription side of sell withdraw data, mirroring buy withdraw. DoSubScribe turns a list of
 * tick quote parameters into push jobs within a data center. The IDivideParamters base takes that
 * same tick parameter type, and IsEnable is settable.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.SellWithdraw
{
    public interface ISellWithdrawSubscribeDispatcher: IDataDispatcher, IDivideParamters<Weldalio.Core.Interfaces.Model.ITickQuoteParameter>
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
