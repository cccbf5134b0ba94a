/*
 * Subscribes intraday trends over V4. GetRequestModel hands the splitting of a parameter set to
 * TrendParseHelper, which builds TrendIntradaySubscribeParametersV4 models. DoSubScribe sends each
 * resulting model that implements ISubscribeV4 as one V4 subscription job.
 */
#region using directives
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
#endregion using directives
namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    public class IntradayTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeIntradayTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // A model that does not implement ISubscribeV4 is skipped without a job or an
                // error.
                if (subscribeData is not ISubscribeV4 trendPamamtersV4)
                {
                    continue;
                }
                jobList.Add(dataCenter.SubscribeDataV4Async(trendPamamtersV4));
            }
            return jobList;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            // The type argument sets the concrete V4 parameter class that the helper creates for
            // each request model.
            return TrendParseHelper.SplitSubscribeTrendParametersV4<TrendIntradaySubscribeParametersV4>(dataModel);
        }
    }
}
