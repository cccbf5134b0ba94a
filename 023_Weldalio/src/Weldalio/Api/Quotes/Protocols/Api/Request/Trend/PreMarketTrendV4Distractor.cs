/*
 * Prepares and sends pre-market trend requests over the V4 channel. GetRequestParam maps each
 * trend model to a pre-market V4 request model, picking a multi-code or a single-code type by the
 * number of securities, and collects them all in one TrendRequestParam. GetDataAsync serialises
 * each model and sends it through the data center under the HqBase tag with the number 10. It
 * awaits one request at a time and returns the responses in input order.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PreMarket;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    class PreMarketTrendV4Distractor : ITrendMarketRequestDistractor
    {

        /// <summary>
        /// Each request is awaited before the next, so responses line up with dataModelList by
        /// index. An empty input returns an empty list, and an exception from any request ends the
        /// loop.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
                 IList<ITrendMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, 10, serilizeData));
            }
            return result;
        }
        private ITrendMarketModel CreateSingleModel(ITrendMarketModel source)
        {
            ITrendMarketModel singleTrendPreModel;
            // Two or more securities select TrendPreMarketMultiRequestModelV4, and one or zero
            // select TrendPreMarketSingleRequestModelV4. Both copy securities, begin time, end
            // time and trade date unchanged. For example, securities A and B produce the
            // multi-code type, while A alone produces the single-code type.
            if (source.Securities.Count() > 1)
            {
                singleTrendPreModel = new TrendPreMarketMultiRequestModelV4
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }
            else
            {
                singleTrendPreModel = new TrendPreMarketSingleRequestModelV4
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }

            return singleTrendPreModel;
        }

        /// <summary>
        /// All mapped models go into one param, so the returned list always has exactly one
        /// element. Multi-security models are accepted here, unlike in the tick distractors.
        /// </summary>
        public IList<ITrendRequestParam> GetRequestParam(IList<ITrendMarketModel> dataModelList)
        {
            TrendRequestParam param = new TrendRequestParam();
            foreach (var data in dataModelList)
            {
                param.RequstModels.Add(CreateSingleModel(data));
            }
            return new List<ITrendRequestParam> { param };
        }

        public bool IsEnable { get; set; } = true;

        public ITrendParser ParserOperation { get; set; } = new TrendV4ParserOperation();

        public Guid OwenerUId { get; set; } = ApiUidDefine.PreMarketTrend;

        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
