/*
 * Stock-watch subscription dispatcher. GetRequestParam maps a list of market subscribe models to a
 * list of subscribe parameters, and DoSubScribe subscribes such models within a data center and
 * returns their push jobs. IsEnable is settable, and unlike most subscribe dispatchers this one
 * has no parameter-dividing base.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public interface IStockWatchSubscribeDispatcher : IDataDispatcher
    {

        bool IsEnable { get; set; }

        IList<IStockWatchSubscribeParam> GetRequestParam(IList<IStockWatchMarketSubscribeModel> dataModelList);

        /// <summary>
        /// 订阅分时吧
        /// </summary>
        /// <param name="dataCenter">数据中心</param>
        /// <param name="dataModelList">订阅信息</param>
        /// <returns></returns>
        IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IStockWatchMarketSubscribeModel> dataModelList);
    }
}
