/*
 * Builds and starts V2 intraday realtime subscriptions. GetRequestParam wraps each model that has
 * securities in a param of its own. DoSubScribe hands each model's securities and fields to the
 * data center and gathers every push job it returns. Unlike the V4 classes, nothing is split here
 * into supported and unsupported parts.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    public class IntradayRealtimeV2SubscribeDistractor : IRealtimeSubscribeDistractor
    {
        public bool IsEnable
        {
            get;
            set;
        } = true;

        public System.Guid OwenerUId
        {
            get;
            set;
        } = ApiUidDefine.SubscribeRealtimeIntraday;

        public string Name
        {
            get;
            set;
        } = DistractorDefine.MarketV2;


        /// <summary>
        /// Jobs from all models are flattened into one list in input order. An empty model list
        /// gives an empty list and makes no data center call.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter,
            IList<IRealtimeMarketModel> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var realtimeModel in dataModelList)
            {
                result.AddRange(dataCenter.SubscribeRealtimeV2(realtimeModel.Securities, realtimeModel.Fields));
                
            }
            return result;
        }

        public IList<RealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            var par = new List<RealtimeRequestParam>();
            foreach (var markModel in dataModelList)
            {
                // Models with no securities are dropped rather than passed on, so the result can
                // be shorter than the input.
                if (markModel.Securities.Any())
                {
                    var requestModel = new RealtimeRequestParam();
                    requestModel.RequstModels.Add(markModel);
                    par.Add(requestModel);
                }
            }
            return par;
        }
    }
}
