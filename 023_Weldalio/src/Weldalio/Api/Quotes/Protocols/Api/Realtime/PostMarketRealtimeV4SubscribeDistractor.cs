/*
 * Prepares and starts V4 post-market realtime subscriptions. GetRequestParam turns every model
 * into one param through GetRequestModel. GetRequestModel filters securities and fields with
 * RealtimeRules and puts the supported pair into a RealtimePostMarketSubscribeModelV4. Whatever is
 * not supported goes to UnRequstModels as RealtimePostMarketModel. DoSubScribe starts a push job
 * for each model that is ISubscribeV4 and ignores the rest.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    public class PostMarketRealtimeV4SubscribeDistractor : IRealtimeSubscribeDistractor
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
        } = ApiUidDefine.SubscribeRealtimePostMarket;

        public string Name
        {
            get;
            set;
        } = DistractorDefine.MarketV4;


        /// <summary>
        /// Only ISubscribeV4 models produce a job, one job each, in input order. Any other model is
        /// passed over without error.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter,
            IList<IRealtimeMarketModel> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var modle in dataModelList)
            {
                if (modle is ISubscribeV4 v4Model)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(v4Model));
                }
            }
            return result;
        }

        public IList<RealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            // The output has the same count and order as the input, because no model is dropped.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public RealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            var result = new RealtimeRequestParam();
            /////////////////////  reset Request /////////////////////////
            var securities = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            var fields = RealtimeRules.GetRequestFieldsV4Rules(dataModel.Fields);
            // Both a supported security and a supported field are needed to build a request. If
            // either is missing, the whole incoming model is set aside as it is.
            if (securities.SupportedSecurities.Any() && fields.SupportedFields.Any())
            {
                // Unsupported securities are set aside with the original field list, not the
                // filtered one.
                if (securities.UnSupportedSecurities.Any())
                {
                    result.UnRequstModels.Add(new RealtimePostMarketModel()
                    {
                        Securities = securities.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                // Unsupported fields are set aside only for the supported securities, so no
                // security and field pair is listed twice. Example: {A,B} with B unsupported and
                // {f1,f2} with f2 unsupported give {B; f1,f2} and {A; f2} set aside and {A; f1}
                // requested.
                if (fields.UnSupportedFields.Any())
                {

                    result.UnRequstModels.Add(new RealtimePostMarketModel()
                    {
                        Securities = securities.SupportedSecurities,
                        Fields = fields.UnSupportedFields
                    });
                }

                var requstModel = new RealtimePostMarketSubscribeModelV4()
                {
                    Securities = securities.SupportedSecurities,
                    Fields = fields.SupportedFields
                };
                result.RequstModels.Add(requstModel);
            }
            else
            {
                result.UnRequstModels.Add(dataModel);
            }

            return result;
        }
    }
}
