/*
 * Fetches pre-market realtime data over the V4 protocol. GetRequestParam maps each model to one
 * param via GetRequestModel. GetRequestModel filters securities and fields with RealtimeRules and
 * puts the unsupported parts in UnRequstModels as RealtimePreMarketModel. It then builds a
 * multi-code or a single-code request model, depending on how many supported securities remain.
 * GetDataAsync serializes each model it receives and sends it as its own V4 request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime.PreMarket;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    public class PreMarketRealtimeV4Distractor : IMarketRealtimeRequestDistractor
    {
        #region props
        public bool IsEnable
        {
            get;
            set;
        } = true;
        public string Name
        {
            get;
            set;
        } = DistractorDefine.MarketV4;

        public IMarketRealtimeParser ParserOperation
        {
            get;
            set;
        } = new PreMarketRealtimeV4ParserOperation();

        public System.Guid OwenerUId
        {
            get;
            set;
        } = ApiUidDefine.PreMarketRealtime;
        #endregion
        /// <summary>
        /// Each request is awaited before the next model is serialized, so responses come back one
        /// per model in the order of dataModelList. An empty list sends nothing and returns an
        /// empty list.
        /// </summary>
        public async Task<IList<Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();

            foreach (var data in dataModelList)
            {
                var serilizeData = data.ToSerializer();
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase,10, serilizeData));
            }
            return result;

        }

        public IList<IRealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            // Every model yields one param in the same position; none is dropped, even when
            // nothing in it is supported.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IRealtimeRequestParam GetRequestModel(IRealtimeMarketModel dataModel)
        {
            var result = new RealtimeRequestParam();
            var securities = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            var fields = RealtimeRules.GetRequestFieldsV4Rules(dataModel.Fields);
            // A request model is built only when at least one security and at least one field pass
            // the rules. Otherwise the original model goes to UnRequstModels untouched.
            if (securities.SupportedSecurities.Any() && fields.SupportedFields.Any())
            {
                // Unsupported securities are set aside with every field originally asked for.
                if (securities.UnSupportedSecurities.Any())
                {
                    result.UnRequstModels.Add(new RealtimePreMarketModel()
                    {
                        Securities = securities.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                // Unsupported fields are set aside only for the supported securities, which avoids
                // listing a pair twice. Example: {A,B} with B unsupported and {f1,f2} with f2
                // unsupported give {B; f1,f2} and {A; f2} set aside.
                if (fields.UnSupportedFields.Any())
                {

                    result.UnRequstModels.Add(new RealtimePreMarketModel()
                    {
                        Securities = securities.SupportedSecurities,
                        Fields = fields.UnSupportedFields
                    });
                }

                // A count above one picks the multi-code model, and exactly one picks the
                // single-code model. Zero cannot reach this point because of the Any check above.
                // Example: supported {A} gives RealtimePreMarketRequestModelV4, and {A,B} gives
                // RealtimePreMarketMultiCodesRequestModelV4.
                if (securities.SupportedSecurities.Count > 1)
                {
                    var model = RealtimeRules.CreateRealtimeV4Model<RealtimePreMarketMultiCodesRequestModelV4>(securities.SupportedSecurities, fields.SupportedFields);
                    result.RequstModels.Add(model);
                }
                else
                {
                    var model = RealtimeRules.CreateRealtimeV4Model<RealtimePreMarketRequestModelV4>(securities.SupportedSecurities, fields.SupportedFields);
                    result.RequstModels.Add(model);
                }
            }
            else
            {
                result.UnRequstModels.Add(dataModel);
            }

            return result;
        }
    }

}
