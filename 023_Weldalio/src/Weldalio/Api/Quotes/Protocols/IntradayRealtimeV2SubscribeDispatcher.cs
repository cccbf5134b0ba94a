/*
 * Subscribes realtime quotes over V2 and turns raw pushes into field dictionaries keyed by
 * security. DoSubScribe asks the data center for the push jobs that cover a parameter set. It then
 * attaches a handler to each job that wraps the V2 response with the requested fields, maps it to
 * a RealtimeSubscribeData and raises the result again on the same job. GetRequestModel forwards
 * the parameter set unchanged.
 */
#region using directives
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
#endregion using directives
namespace Weldalio.Api.Quotes.Protocols
{
    internal class IntradayRealtimeV2SubscribeDispatcher : IRealtimeSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // The fields and securities are copied into lists declared inside the loop, so
                // each handler captures the values of its own parameter set when a push arrives
                // later.
                var fields = subscribeData.Fields.ToList();
                var securities = subscribeData.Securities.ToList();
                var pushJobs = dataCenter.SubscribeRealtimeV2(subscribeData.Securities, subscribeData.Fields);
                foreach (var pushJob in pushJobs)
                {
                    // The handler's first parameter, also named pushJob, is the job that raised
                    // Pushed, and the converted data is raised back on that job.
                    pushJob.Pushed += (pushJob, response) =>
                    {
                        var data = new GenericSubscribePushData(response as DataResponseV2, fields);
                        pushJob.RaisePushedEvent(ConvertToRealtimeData(data, securities));
                    };
                }
                jobList.AddRange(pushJobs);
            }
            return jobList;
        }

        private IRealtimeSubScribeData ConvertToRealtimeData(GenericSubscribePushData data, List<Security> securities)
        {
            var realtimeData = new RealtimeSubscribeData { Data = new Dictionary<Security, IDictionary<QuoteField, object>>() };
            securities.ForEach(sec =>
            {
                // A security with no data in this push is left out of Data rather than added with
                // empty values. For example, subscribing two securities and getting data for one
                // gives a one-entry dictionary.
                var fieldValues = data.find_data_by_security(sec);
                if (fieldValues != null)
                {
                    // Each key of the push data is cast to QuoteField, and the values are kept as
                    // they are.
                    realtimeData.Data[sec] = fieldValues.ToDictionary(kvp => (QuoteField)kvp.Key, kvp => kvp.Value);
                }
            });
            return realtimeData;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            var requestTable = new DivideParamsTable<IRealtimeQuoteParameters>();
            requestTable.RequstModels.Add(dataModel);
            return requestTable;
        }
    }
}
