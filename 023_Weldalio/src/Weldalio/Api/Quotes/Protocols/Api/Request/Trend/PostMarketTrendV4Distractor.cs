/*
 * Prepares and sends post-market trend requests over the V4 channel. GetRequestParam maps each
 * trend model to a post-market V4 request model, choosing a multi-code or a single-code type by
 * how many securities the model holds, and collects them all in one TrendRequestParam.
 * GetDataAsync serialises each model and sends it through the data center under the HqBase tag
 * with the number 10. It awaits one request at a time and returns the responses in input order.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PostMarket;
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
     class PostMarketTrendV4Distractor : ITrendMarketRequestDistractor
    {

        /// <summary>
        /// Requests are awaited one after another, so each response sits at the same index as its
        /// model. An empty list returns an empty list, and a failing request propagates its
        /// exception without returning earlier responses.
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
            ITrendMarketModel singleTrendPostModel;
            // More than one security selects TrendPostMarketMultiRequestModelV4, and one or zero
            // selects the single-code type. Both branches copy the same four values, so only the
            // resulting type differs. For example, securities A and B give the multi-code model,
            // while A alone gives the single one.
            if (source.Securities.Count() > 1)
            {
                singleTrendPostModel = new TrendPostMarketMultiRequestModelV4
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }
            else
            {
                singleTrendPostModel = new TrendPostMarketSingleRequestModelV4
                {
                    Securities = source.Securities,
                    BeginTime = source.BeginTime,
                    EndTime = source.EndTime,
                    TradeDate = source.TradeDate
                };
            }

            return singleTrendPostModel;
        }

        /// <summary>
        /// Every mapped model shares one param, so the returned list always holds one element.
        /// Unlike the tick distractors, models with several securities are accepted here rather
        /// than rejected.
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

        /// <summary>
        /// The same TrendV4ParserOperation type is the default parser in the pre-market trend
        /// distractor too.
        /// </summary>
        public ITrendParser ParserOperation { get; set; } = new TrendV4ParserOperation();

        public Guid OwenerUId { get; set; } = ApiUidDefine.PostMarketTrend;

        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
