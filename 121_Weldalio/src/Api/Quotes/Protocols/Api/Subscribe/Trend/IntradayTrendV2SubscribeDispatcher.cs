/*
 * Opens trend subscriptions through the data center's V2 trend call. GetRequestModel puts a
 * request into a one-entry table only when it names at least one security and at least one field;
 * otherwise the table is empty. DoSubScribe then opens one push job per security of each accepted
 * model, and all jobs of a model share that model's field list.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using DataCenter = Weldalio.Core.DataCenter;


namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    public class IntradayTrendV2SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                // The field list is built once per model and reused for every security in that
                // model, rather than rebuilt per security.
                var fields = new List<QuoteField>(model.Fields);
                foreach (var security in model.Securities)
                {
                    // One job per security, e.g. two models with 3 and 2 securities give five jobs
                    // in input order.
                    result.Add(dataCenter.SubscribeTrendV2("trend_push", security, fields));
                }
            }
            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var result = new DivideParamsTable<ITrendQuotePamameters>();

            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
            {
                result.RequstModels.Add(dataModel);
            }

            return result;
        }
    }
}
