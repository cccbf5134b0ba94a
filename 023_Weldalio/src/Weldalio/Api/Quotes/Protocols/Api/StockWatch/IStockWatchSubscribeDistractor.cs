/*
 * Contract for a stock-watch subscription distractor: it splits market subscription models into
 * request parameters and turns them into push jobs registered with a data center.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public interface IStockWatchSubscribeDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        IList<IStockWatchSubscribeParam> GetRequestParam(IList<IStockWatchMarketSubscribeModel> dataModelList);

        IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<IStockWatchMarketSubscribeModel> dataModelList);
    }
}
