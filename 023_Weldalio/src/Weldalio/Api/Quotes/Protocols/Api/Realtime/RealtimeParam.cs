/*
 * Splits each realtime market request into the part a V4 intraday request can carry and the
 * remainder it cannot, then sends the carried parts to the data center. GetRequestParam maps each
 * input model through GetRequestModel, which asks RealtimeRules which securities and fields are
 * supported. It returns a RealtimeRequestParam holding the V4 request models and the leftover
 * models. GetDataAsync serializes and sends request models one at a time under the same protocol
 * tag and command. The two distractor classes differ only in the field rule they apply, the V4
 * model type they build and their Name.
 */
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
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime.Intraday;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    /// <summary>
    /// Outcome of splitting one input model: RequstModels are the V4 models to send, and
    /// UnRequstModels are the parts those models do not cover. Both lists start empty.
    /// </summary>
    public class RealtimeRequestParam: IRealtimeRequestParam
    {
        public IList<IRealtimeMarketModel> RequstModels { get; set; } = new List<IRealtimeMarketModel>();

        public IList<IRealtimeMarketModel> UnRequstModels { get; set; } = new List<IRealtimeMarketModel>();
    }

    /// <summary>
    /// Result of checking a security list against the V4 rules: accepted securities in one list,
    /// rejected ones in the other. Both start empty.
    /// </summary>
    public class SecuritiesParam
    {
        public List<Security> SupportedSecurities = new();
        public List<Security> UnSupportedSecurities = new();
    }

    /// <summary>
    /// Same accepted and rejected split as SecuritiesParam, applied to quote fields.
    /// </summary>
    public class QuoteFieldsParam
    {
        public List<QuoteField> SupportedFields = new();
        public List<QuoteField> UnSupportedFields = new();
    }

    public class IntradyRealtimeV4Distractor : IMarketRealtimeRequestDistractor
    {
        /// <summary>
        /// Each model is awaited before the next is sent, so responses keep the order of
        /// dataModelList. An exception from any request ends the loop and propagates. An empty list
        /// returns an empty result without any call.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeMarketModel> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, (ushort)HqBaseXY.IntradayRealtimeReq, serilizeData));
            }
            return result;
        }

        public IList<IRealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            // One RealtimeRequestParam per input model, in input order.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IRealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            RealtimeRequestParam requestParam = new RealtimeRequestParam();
            var securitiesChecked = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            var fieldsChecked = RealtimeRules.GetRequestFieldsV4Rules(dataModel.Fields);
            // A request is built only when at least one security and at least one field pass the
            // rules. Otherwise the whole input model is returned unchanged as a leftover.
            if (securitiesChecked.SupportedSecurities.Any() && fieldsChecked.SupportedFields.Any())
            {
                // Unsupported securities are paired with all original fields, and unsupported
                // fields only with supported securities, so each security-field pair lands in
                // exactly one place. Example: securities A and B pass but C fails, and field f1
                // passes but f2 fails. The request covers {A,B}x{f1}, and the leftovers are
                // {C}x{f1,f2} and {A,B}x{f2}.
                if (securitiesChecked.UnSupportedSecurities.Any())
                {
                    requestParam.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securitiesChecked.UnSupportedSecurities,
                        Fields = dataModel.Fields,
                    });
                }
                if (fieldsChecked.UnSupportedFields.Any())
                {
                    requestParam.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securitiesChecked.SupportedSecurities,
                        Fields = fieldsChecked.UnSupportedFields,
                    });
                }
                // Two or more supported securities select the multi-code V4 model, and exactly one
                // selects the single-code model. Zero cannot reach this point because of the check
                // above.
                if (securitiesChecked.SupportedSecurities.Count > 1)
                {
                    RealtimeIntradayMultiCodesRequestModelV4 requestModel = RealtimeRules.CreateRealtimeV4Model<RealtimeIntradayMultiCodesRequestModelV4>(securitiesChecked.SupportedSecurities, fieldsChecked.SupportedFields);
                    requestParam.RequstModels.Add(requestModel);
                }
                else
                {
                    RealtimeIntradayRequestModelV4 requestModel = RealtimeRules.CreateRealtimeV4Model<RealtimeIntradayRequestModelV4>(securitiesChecked.SupportedSecurities, fieldsChecked.SupportedFields);
                    requestParam.RequstModels.Add(requestModel);
                }
            }
            else
            {
                requestParam.UnRequstModels.Add(dataModel);
            }
            return requestParam;
        }

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = DistractorDefine.MarketV4;

        /// <summary>
        /// Both distractors use this parser type and the same OwenerUId, so Name is what tells them
        /// apart.
        /// </summary>
        public IMarketRealtimeParser ParserOperation { get; set; } = new Dto.Realtime.Intraday.RealtimeV4ParserOperation();

        public Guid OwenerUId { get; set; } = ApiUidDefine.IntradayRealtime;
    }

    /// <summary>
    /// Uses the realtime-ext field rule and always builds the ext V4 model, whatever the number of
    /// securities. Sending and leftover handling match the V4 distractor.
    /// </summary>
    public class IntradyRealtimeExtV4Distractor : IMarketRealtimeRequestDistractor
    { 
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeMarketModel> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, (ushort)HqBaseXY.IntradayRealtimeReq, serilizeData));
            }
            return result;
        }

        public IList<IRealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IRealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            RealtimeRequestParam requestParam = new RealtimeRequestParam();
            var securitiesChecked = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            // This field rule is the only check that differs from the V4 distractor. Securities
            // still go through the same V4 security rule.
            var fieldsChecked = RealtimeRules.GetRequestRealtimeExtFieldsV4Rules(dataModel.Fields);
            if (securitiesChecked.SupportedSecurities.Any() && fieldsChecked.SupportedFields.Any())
            {
                if (securitiesChecked.UnSupportedSecurities.Any())
                {
                    requestParam.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securitiesChecked.UnSupportedSecurities,
                        Fields = dataModel.Fields,
                    });
                }
                if (fieldsChecked.UnSupportedFields.Any())
                {
                    requestParam.UnRequstModels.Add(new RealtimeIntradayModel()
                    {
                        Securities = securitiesChecked.SupportedSecurities,
                        Fields = fieldsChecked.UnSupportedFields,
                    });
                }
                // There is no multi-code branch here: one ext model carries every supported
                // security, whether there is one or several.
                RealtimeExtIntradayRequestModelV4 requestModel = RealtimeRules.CreateRealtimeV4Model<RealtimeExtIntradayRequestModelV4>(securitiesChecked.SupportedSecurities, fieldsChecked.SupportedFields);
                requestParam.RequstModels.Add(requestModel);
            }
            else
            {
                requestParam.UnRequstModels.Add(dataModel);
            }
            return requestParam;
        }

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = DistractorDefine.MarketExt;

        public IMarketRealtimeParser ParserOperation { get; set; } = new Dto.Realtime.Intraday.RealtimeV4ParserOperation();

        public Guid OwenerUId { get; set; } = ApiUidDefine.IntradayRealtime;
    }
}
