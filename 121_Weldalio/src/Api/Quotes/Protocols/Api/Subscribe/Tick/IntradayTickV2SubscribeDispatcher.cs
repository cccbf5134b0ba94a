/*
 * Subscribes to intraday tick pushes through the V2 trade-history channel. GetRequestModel passes
 * the request through unchanged as the only model. DoSubScribe then opens one
 * SubscribeTradeHistoryV2 push job per security in each model, each job using that model's fields.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;

internal class IntradayTickV2SubscribeDispatcher: ITickSubscribeDispatcher
{
    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
    {
        var jobs = new List<DataPushJob>();
        foreach (var model in dataModelList)
        {
            // Two models with three securities each give six jobs; a security that appears in both
            // models is subscribed twice.
            foreach (var security in model.Securities)
            {
                jobs.Add(dataCenter.SubscribeTradeHistoryV2(security, model.Fields));
            }
        }
        return jobs;
    }

    public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
    {
        return new DivideParamsTable<ITickQuoteParameter>
        {
           RequstModels = {dataModel}
        };
    }
}
