/*
 * Prepares and starts V4 intraday realtime subscriptions. GetRequestParam maps every model to one
 * param through GetRequestModel. GetRequestModel uses RealtimeRules to split the securities and
 * fields into supported and unsupported sets. The supported pair becomes a
 * RealtimeIntradaySubscribeModelV4, and the leftovers go to UnRequstModels as
 * RealtimeIntradayModel. DoSubScribe then starts one push job for each model that implements
 * ISubscribeV4 and skips any other model.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime.Intraday;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    public class IntradayRealtimeV4SubscribeDistractor : IRealtimeSubscribeDistractor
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
        } = DistractorDefine.MarketV4;



        /// <summary>
        /// A model that is not ISubscribeV4 adds no job, so the job list can be shorter than the
        /// input list.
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
            // Every input model yields exactly one param, even a model with nothing supported. In
            // that case the param holds the model only in UnRequstModels.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public RealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            var result = new RealtimeRequestParam();
            /////////////////////  reset Request /////////////////////////
            var securities = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            var fields = RealtimeRules.GetRequestFieldsV4Rules(dataModel.Fields);
            // A request is built only when at least one security and at least one field pass the
            // rules. If either set is empty, the original model goes to UnRequstModels unchanged.
            if (securities.SupportedSecurities.Any() && fields.SupportedFields.Any())
            {
                // Unsupported securities keep the original full field list, so every field asked
                // for them is reported as not requested.
                if (securities.UnSupportedSecurities.Any())
                {
                    result.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securities.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                // Unsupported fields are paired only with the supported securities, because the
                // unsupported ones are already covered above. Example: securities {A,B} with B
                // unsupported and fields {f1,f2} with f2 unsupported give UnRequstModels [{B;
                // f1,f2}, {A; f2}] and a request for {A; f1}.
                if (fields.UnSupportedFields.Any())
                {

                    result.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securities.SupportedSecurities,
                        Fields = fields.UnSupportedFields
                    });
                }
                var requstModel = new RealtimeIntradaySubscribeModelV4()
                {
                    Securities = securities.SupportedSecurities,
                    Fields = fields.SupportedFields,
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
