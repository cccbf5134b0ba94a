/*
 * Sends V4 pre-market trend subscriptions. GetRequestModel passes the caller's request to
 * TrendParseHelper, which splits it into V4 pre-market parameter models. DoSubScribe then opens
 * one V4 push job for each model that implements ISubscribeV4 and ignores the rest, so its input
 * is expected to come from GetRequestModel.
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
    /// 【盘前】解析盘中的趋势推送数据（盘前按照昨日均价进行推送补全）；
    /// </summary>
    public class PreMarketTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribePreMarketTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Each ISubscribeV4 model yields exactly one job, and models of other types yield
                // none.
                if (dataModel is ISubscribeV4 request)
                {
                    pushJobs.Add(dataCenter.SubscribeDataV4Async(request));
                }
            }

            return pushJobs;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            // The pre-market V4 parameter type is passed as the type argument, and the helper
            // alone decides how securities are divided.
            return TrendParseHelper.SplitSubscribeTrendParametersV4<TrendPreMarketSubscribeParametersV4>(dataModel);
        }
    }
}
