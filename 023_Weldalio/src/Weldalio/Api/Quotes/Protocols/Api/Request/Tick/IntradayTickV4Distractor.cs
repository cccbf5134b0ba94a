/*
 * Prepares and sends intraday tick requests over the V4 channel. GetRequestParam converts each
 * tick model to a TickIntradaySingleRequestModelV4, refusing any model that names more than one
 * security, and collects them all in one TickRequestParam. GetDataAsync serialises each model and
 * sends it through the data center under the HqBase tag with the number 10. It awaits each request
 * in turn and returns the responses in input order.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.Intraday;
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
     class IntradayTickV4Distractor : ITickMarketRequestDistractor
    {
        /// <summary>
        /// One request per model, each awaited before the next, so responses match the input by
        /// index; an empty list returns an empty list.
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
            // Tick requests carry at most one security per model. Two or more throw
            // ArgumentException, which aborts GetRequestParam, so no param comes back for any
            // model in the list. A model with zero securities passes this check.
            if (source.Securities.Count() > 1)
            {
                throw new ArgumentException("Tick not surpported muilti codes!");
            }

            var singleTickModel = new TickIntradaySingleRequestModelV4
            {
                Securities = source.Securities,
                BeginTime = source.BeginTime,
                EndTime = source.EndTime,
                TradeDate = source.TradeDate
            };
            return singleTickModel;
        }

        /// <summary>
        /// Every converted model goes into a single param, so the list returned has one element,
        /// whose RequstModels is empty when dataModelList is empty.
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
        public Guid OwenerUId { get; set; } = ApiUidDefine.IntradayTick;
        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
