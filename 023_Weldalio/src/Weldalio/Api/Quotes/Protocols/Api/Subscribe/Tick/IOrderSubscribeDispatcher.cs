/*
 * Order subscription dispatcher in the tick namespace. Unlike its tick-based neighbours, both
 * DoSubScribe and the IDivideParamters base take order quote parameters, not tick quote
 * parameters. DoSubScribe returns the push jobs for that list within a data center, and IsEnable
 * is settable.
 */
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    public interface IOrderSubscribeDispatcher : IDataDispatcher, IDivideParamters<Weldalio.Core.Interfaces.Model.IOrderQuoteParameter>
    {

        bool IsEnable { get; set; }


        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList">订阅信息</param>
        /// <returns></returns>
        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IOrderQuoteParameter> dataModelList);
    }
}
