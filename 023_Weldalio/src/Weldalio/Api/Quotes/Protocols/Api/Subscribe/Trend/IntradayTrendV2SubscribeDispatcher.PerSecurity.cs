/*
 * Subscribes intraday trends over V2. GetRequestModel forwards a parameter set only when it has at
 * least one security and at least one field. DoSubScribe opens one "trend_push" job for each
 * security of each set it receives.
 */
#region using directives
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

#endregion using directives

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// Intraday trends over V2, subscribed one security at a time through the trend push.
    /// </summary>
    public class IntradayTrendV2SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeIntradayTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // The fields are copied into a new list once per parameter set, and that same list
                // is passed to the job of every security in the set.
                var fields = new List<QuoteField>(subscribeData.Fields);
                foreach (var secuirty in subscribeData.Securities)
                {
                    jobList.Add(dataCenter.SubscribeTrendV2("trend_push", secuirty, fields));
                }
            }
            return jobList;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var requestTable = new DivideParamsTable<ITrendQuotePamameters>();
            // A model with no securities or no fields is dropped entirely. It lands in neither
            // RequstModels nor UnRequstModels, so no subscription comes from it.
            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
            {
                requestTable.RequstModels.Add(dataModel);
            }
            return requestTable;
        }
    }
}
