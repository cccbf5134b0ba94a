/*
 * Serves version-4 sort requests. GetRequestParam copies each model into a SortRequestParametersV4
 * inside one SortRequestParam. GetDataAsync serializes each model and sends it under the HqExt tag
 * with the HqStatReply service type, and SortParserOperationV4 parses the replies. There is no
 * branching on block, link code or securities; all of them travel in the serialized model.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.Sort;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
namespace Weldalio.Api.Quotes.Protocols.Api.Request.Sort
{
    internal class SortRequestDispatcherV4 : ISortMarketRequestDispatcher
    {
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;

        public string Name { get; set; } = DispatcherDefine.MarketV4;

        public bool IsEnable { get; set; } = true;

        public ISortParser ParserOperation { get; set; } = new SortParserOperationV4();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            //协议走一遍
            foreach (var model in dataModelList)
            {
                // Each model must implement ISerializer, or this cast throws InvalidCastException.
                string serializer = WeldalioSerialization.ToSerializer((ISerializer)model);
                // Requests are awaited one at a time, giving one response per model in input
                // order.
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqExt, ServiceTypeV4Define.HqStatReply, serializer));
            }
            return result;
        }

        /// <summary>
        /// Copies a model into the V4 type field by field, with TradeClass derived from the trade
        /// class key of the sort field.
        /// </summary>
        private static ISortQuoteParmeters CreateSingleModel(ISortQuoteParmeters source)
        {
            return new SortRequestParametersV4()
            {
                Securities = source.Securities,
                LinkCode = source.LinkCode,
                BlockID = source.BlockID,
                TradeClass = TradeClassHelper.GetTradeClassKey(source.SortField.FieldTradeClass),
                SortField = source.SortField,
                SortDirect = source.SortDirect,
                SortBegin = source.SortBegin,
                SortCount = source.SortCount,
                Appends = source.Appends
            };
        }

        /// <summary>
        /// Every model goes into RequstModels and UnRequstModels stays empty; one SortRequestParam
        /// is returned even for empty input.
        /// </summary>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            SortRequestParam sortRequestParam = new SortRequestParam();
            foreach (var model in dataModelList)
            {
                sortRequestParam.RequstModels.Add(CreateSingleModel(model));
            }
            return new List<ISortRequestParam> { sortRequestParam };
        }
    }
}
