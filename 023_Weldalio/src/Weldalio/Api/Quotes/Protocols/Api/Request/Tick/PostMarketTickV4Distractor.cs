/*
 * Prepares and sends post-market tick requests over the V4 channel. GetRequestParam converts each
 * tick model to a TickPostMarketSingleRequestModelV4, rejecting models with more than one
 * security, and places all of them in one TickRequestParam. GetDataAsync serialises each model and
 * sends it through the data center under the HqBase tag with the number 10. It awaits each request
 * before the next and returns the responses in the order of the input list.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.PostMarket;
using Weldalio.Api.Quotes.Protocols.Dto.Tick;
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

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick
{
     class PostMarketTickV4Distractor : ITickMarketRequestDistractor
    {
        /// <summary>
        /// Sequential awaits keep responses aligned with dataModelList by index. An empty list
        /// gives an empty result, and an exception from any request stops the loop and propagates.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
                 IList<ITickMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, 10, serilizeData));
            }
            return result;
        }
        private ITickMarketModel CreateSingleModel(ITickMarketModel source)
        {
            // Each post-market tick model may name at most one security. More than one throws
            // ArgumentException and halts the whole GetRequestParam call, while an empty security
            // sequence is let through.
            if (source.Securities.Count() > 1)
            {
                throw new ArgumentException("Tick not surpported muilti codes!");
            }

            var singleTickModel = new TickPostMarketSingleRequestModelV4
            {
                Securities = source.Securities,
                BeginTime = source.BeginTime,
                EndTime = source.EndTime,
                TradeDate = source.TradeDate
            };
            return singleTickModel;
        }

        /// <summary>
        /// All converted models end up in one shared param, so the returned list always contains
        /// exactly one element, even for an empty input list.
        /// </summary>
        public IList<ITickRequestParam> GetRequestParam(IList<ITickMarketModel> dataModelList)
        {
            TickRequestParam param = new TickRequestParam();
            foreach (var data in dataModelList)
            {
                param.RequstModels.Add(CreateSingleModel(data));
            }
            return new List<ITickRequestParam> { param };
        }

        public bool IsEnable { get; set; } = true;
        public ITickParser ParserOperation { get; set; } = new TickV4ParserOperation();
        public Guid OwenerUId { get; set; } = ApiUidDefine.PostMarketTick;
        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
