/*
 * Sends V4 post-market trend subscriptions. GetRequestModel hands the caller's request to
 * TrendParseHelper, which splits it into V4 post-market parameter models. DoSubScribe then opens
 * one V4 push job for each model that implements ISubscribeV4. Any model of another type is
 * skipped, so requests should pass through GetRequestModel before subscribing.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using ProtocolV4TagsDefines = Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;


namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// 【盘后16:00】解析盘中的趋势推送数据（盘后按照昨日均价进行推送补全）；
    /// </summary>
    public class PostMarketTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribePostMarketTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // One V4 job is opened per qualifying model. A list holding no ISubscribeV4 model
                // returns an empty job list.
                if (dataModel is ISubscribeV4 request)
                {
                    // V4.0.4：订阅实际返回的数据结构为分市场：QuoteSecuritiesSubscribeData；
                    pushJobs.Add(dataCenter.SubscribeDataV4Async(request));
                }
            }

            return pushJobs;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            // The post-market V4 parameter type is passed as the type argument, and splitting into
            // requested and unrequested models is left entirely to TrendParseHelper.
            return TrendParseHelper.SplitSubscribeTrendParametersV4<TrendPostMarketSubscribeParametersV4>(dataModel);
        }
    }
}
