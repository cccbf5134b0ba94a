/*
 * Subscribes to post-market trend data over the V4 protocol. GetRequestModel uses the shared trend
 * helper to split a request into post-market V4 subscribe parameter objects. DoSubScribe later
 * turns each of those objects into one data-center V4 subscription job.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using System.Collections.Generic;
using DataCenter = Weldalio.Core.DataCenter;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    public class PostMarketTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var item in dataModelList)
            {
                // An item not implementing ISubscribeV4 produces no job and raises no error, so
                // fewer jobs than inputs may come back.
                if (item is ISubscribeV4 parameter)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(parameter));
                }
            }

            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            return TrendParseHelper.SplitSubscribeTrendParametersV4<TrendPostMarketSubscribeParametersV4>(dataModel);
        }
    }
}
