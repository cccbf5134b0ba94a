/*
 * Prepares and sends sort requests over the V4 channel. GetRequestParam copies each incoming sort
 * model into a SortRequestModelV4 and gathers every copy in one SortRequestParam. GetDataAsync
 * serialises each model and sends it through the data center under the HqBase tag with the number
 * 12. It awaits the requests one at a time and returns the responses in input order.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Sort;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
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
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Sort
{
     class SortV4RequestDistractor : ISortMarketRequestDistractor
    {
        /// <summary>
        /// Requests run in sequence, each awaited before the next, so the returned list matches
        /// dataModelList by index. An empty input gives an empty list, and a failing request
        /// propagates its exception.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
                 IList<ISortMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                string serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, 12, serilizeData));
            }
            return result;
        }

        /// <summary>
        /// Produces a SortRequestModelV4 with the source's securities, block id, trade class, sort
        /// field, direction, start position, count and appends. No value is checked or altered, so
        /// a bad start position or count goes out as given.
        /// </summary>
        private ISortMarketModel CreateSingleModel(ISortMarketModel source)
        {
            var singleSortModel = new SortRequestModelV4
            {
                Securities = source.Securities,
                BlockID = source.BlockID,
                TradeClass = source.TradeClass,
                SortField = source.SortField,
                SortDirect = source.SortDirect,
                SortBegin = source.SortBegin,
                SortCount = source.SortCount,
                Appends = source.Appends               
            };
            return singleSortModel;
        }

        /// <summary>
        /// All copies share one param, so the returned list holds exactly one element, and that
        /// element holds no models when dataModelList is empty.
        /// </summary>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortMarketModel> dataModelList)
        {
            SortRequestParam param = new SortRequestParam();
            foreach (var data in dataModelList)
            {
                param.RequstModels.Add(CreateSingleModel(data));
            }
            return new List<ISortRequestParam> { param };
        }

        public bool IsEnable { get; set; } = true;
        public ISortParser ParserOperation { get; set; } = new SortV4ParserOperation();
        public Guid OwenerUId { get; set; } = ApiUidDefine.Sort;
        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
