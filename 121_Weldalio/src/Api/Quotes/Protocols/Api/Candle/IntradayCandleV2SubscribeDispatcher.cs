/*
 * Turns intraday candle subscription parameters into push jobs by subscribing to each security's
 * trade history through the data center. It also wraps a single parameter set as a one-entry
 * request table.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle;

using Task = System.Threading.Tasks.Task;

/// <summary>
/// 实时K线订阅分发者选择.
/// </summary>
internal class IntradayCandleV2SubscribeDispatcher : ICandleSubscribeDispatcher
{
    public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
    {
        var list = new List<DataPushJob>();
        // Jobs are made per security, not per model: a model listing three securities yields three
        // jobs, each carrying that model's Fields, and an empty input returns an empty list.
        foreach (var item in dataModelList)
            foreach (var securities in item.Securities)
                list.Add(dataCenter.SubscribeTradeHistoryV2(securities, item.Fields));

        return list;
    }
    /// <summary>
    /// The model goes through unchanged as the table's only request, with no splitting.
    /// </summary>
    public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
    {
        return new DivideParamsTable<ICandleQuoteParameters>()
        {
            RequstModels = { dataModel }
        };
    }
}
