/*
 * Builds and sends post-market realtime quote requests over the V4 channel. GetRequestModel checks
 * one market model's securities and fields against RealtimeRules. What can be requested goes into
 * RequstModels as a V4 request model, and what cannot goes into UnRequstModels. GetRequestParam
 * does this for each model. GetDataAsync serialises every model it is given and sends them one at
 * a time, collecting the responses in input order.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.PostMarket
{
    public class PostMarketRealtimeDistractor : IMarketRealtimeRequestDistractor
    {
        /// <summary>
        /// Awaits each request before starting the next, so responses line up with dataModelList by
        /// index. An empty list yields an empty result. An exception from one request ends the
        /// loop, and the responses gathered so far are not returned.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, 10, serilizeData));
            }
            return result;
        }

        /// <summary>
        /// Produces one request param per input model, in the same order, rather than merging them
        /// into a single param.
        /// </summary>
        public IList<IRealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IRealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            RealtimeRequestParam param = new RealtimeRequestParam();

            // RealtimeRules returns both the securities and the fields divided into supported and
            // unsupported lists, and those splits decide every branch below.
            SecuritiesParam securitiesParam = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);

            QuoteFieldsParam quoteFieldsParam = RealtimeRules.GetRequestFieldsV4Rules(dataModel.Fields);

            // A V4 request is built only when at least one security and at least one field are
            // supported; otherwise the whole model is set aside untouched.
            if (securitiesParam.SupportedSecurities.Any() && quoteFieldsParam.SupportedFields.Any())
            {
                // Unsupported securities are kept together with all of the originally requested
                // fields, so none of their data is lost from the leftover model.
                if (securitiesParam.UnSupportedSecurities.Any())
                {
                    param.UnRequstModels.Add(new RealtimePostMarketModel
                    {
                        Securities = securitiesParam.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }
                // Unsupported fields are paired only with the supported securities, because the
                // unsupported securities already carry every field above. Example: securities A,
                // B, C with C unsupported, and fields f1, f2 with f2 unsupported. This gives
                // leftovers (C; f1, f2) and (A, B; f2), plus a request for (A, B; f1).
                if (quoteFieldsParam.UnSupportedFields.Any())
                {
                    param.UnRequstModels.Add(new RealtimePostMarketModel
                    {
                        Securities = securitiesParam.SupportedSecurities,
                        Fields = quoteFieldsParam.UnSupportedFields
                    });

                }

                // Two or more supported securities select the multi-code V4 model, and exactly one
                // selects the single-code model. In the example above, A and B give the multi-code
                // model.
                if (securitiesParam.SupportedSecurities.Count> 1)
                {
                    param.RequstModels.Add(RealtimeRules.CreateRealtimeV4Model<RealtimePostMarketMultiCodesRequestModelV4>(securitiesParam.SupportedSecurities,
                        quoteFieldsParam.SupportedFields));
                }
                else
                {
                    param.RequstModels.Add(RealtimeRules.CreateRealtimeV4Model<RealtimePostMarketRequestModelV4>(securitiesParam.SupportedSecurities,
                        quoteFieldsParam.SupportedFields));
                }
            }
            else
            {
                // Nothing here fits the V4 path, so the original model, with all its securities
                // and fields, is recorded as not requested.
                param.UnRequstModels.Add(dataModel);
            }

            return param;
        }

        public bool IsEnable { get; set; } = true;
        public string Name { get; set; } = DistractorDefine.MarketV4;
        public IMarketRealtimeParser ParserOperation { get; set; } = new PostMarketRealtimeV4ParserOperation();
        public Guid OwenerUId { get; set; } = ApiUidDefine.PreMarketRealtime;
    }
}
