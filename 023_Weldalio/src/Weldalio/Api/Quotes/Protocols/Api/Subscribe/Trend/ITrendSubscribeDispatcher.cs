/*
 * Trend subscription dispatcher. DoSubScribe turns a list of trend quote parameters into push jobs
 * within a data center. The IDivideParamters base takes that same trend parameter type, written as
 * ITrendQuotePamameters, and IsEnable is settable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    public interface ITrendSubscribeDispatcher : IDataDispatcher, IDivideParamters<Weldalio.Core.Interfaces.Model.ITrendQuotePamameters>
    {

        bool IsEnable { get; set; }


        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList">订阅信息</param>
        /// <returns></returns>
        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList);
    }
}
