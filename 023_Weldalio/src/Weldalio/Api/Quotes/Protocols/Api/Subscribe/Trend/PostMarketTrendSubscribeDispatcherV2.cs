/*
 * Sends post-market trend subscriptions as one request per model and bypasses the base class's
 * per-security path. GetRequestModel wraps the caller's securities and fields into one
 * PostMarketTrendQuotePamametersV2. DoSubScribe then sends each model that implements ISubscribeV2
 * through the data center's generic V2 subscribe call, giving one push job per model. Pushes go
 * out as the data center returns them, with no trend conversion in this class.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// 【盘后】解析盘中的趋势推送数据（盘后按照昨日均价进行推送补全）；
    /// </summary>
    internal class PostMarketTrendSubscribeDispatcherV2 : TrendSubscribeDispatcherV2Base
    {
        public PostMarketTrendSubscribeDispatcherV2()
        {
            OwenerUId = ApiGuids.PostMarketTrend;
            // 【盘后】不需要调整市场代码；
            NeedConvertMarket = false;
        }

        public override IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var table = new DivideParamsTable<ITrendQuotePamameters>();
            // Only Securities and Fields are copied from the incoming model. Nothing is placed in
            // UnRequstModels, so every security is requested.
            PostMarketTrendQuotePamametersV2 vtrendModel = new PostMarketTrendQuotePamametersV2();
            vtrendModel.Securities = dataModel.Securities;
            vtrendModel.Fields = dataModel.Fields;
            table.RequstModels.Add(vtrendModel);
            return table;
        }

        public override IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Only ISubscribeV2 models, such as those built by GetRequestModel, produce a job;
                // other models are skipped.
                if (dataModel is ISubscribeV2 request)
                {
                    pushJobs.Add(dataCenter.SubscribeDataV2Async(request));
                }
            }

            return pushJobs;
        }

        protected override DataPushJob SubscribeTrendV2Implement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            return null;
        }
    }
}
