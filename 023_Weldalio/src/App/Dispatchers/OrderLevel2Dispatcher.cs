/*
 * Fetches level-2 per-order detail for a single security. GetRequestModel decides whether a
 * parameter set is queued at all. GetDataAsync turns it into one RequestLevel2Data call and wraps
 * the result in a ResponseMessage for the OrderReplyParser held in ParserOperation. Only the first
 * security is ever requested, and extra entries are ignored rather than rejected.
 */
namespace App.Dispatchers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using global::Api.Quotes.OrdersLevel;
    using global::App.Parsing;
    using global::App.Text;
    using global::Weldalio.Api.Quotes.Protocols.Api;
    using global::Weldalio.Api.Quotes.Protocols.Api.Define;
    using global::Weldalio.Core;
    using global::Weldalio.Core.Interfaces.DataCenter;
    using global::Weldalio.Core.Interfaces.Dispatcher;
    using global::Weldalio.Core.Interfaces.Dto;
    using global::Weldalio.Core.Interfaces.Interface.Dispatcher;
    using global::Weldalio.Core.Interfaces.Interface.Param;
    using global::Weldalio.Core.Interfaces.Model;
    using global::Weldalio.Core.Interfaces.Parser;

    internal class OrderLevel2Dispatcher : IOrderRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public IOrderReplyParser ParserOperation { get; set; } = new OrderReplyParser();

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IOrderQuoteParameter dataModel)
        {
            // A null dataCenter casts to null, so the call falls back to the shared
            // DataCenter.Current instance.
            DataCenter service = (DataCenter)dataCenter ?? DataCenter.Current;
            // Null or empty securities return an empty ResponseMessage without any network
            // request.
            if (dataModel.Securities == null || !dataModel.Securities.Any())
            {
                return new ResponseMessage();
            }
            var security = dataModel.Securities.First();
            // OrderDetails 逐笔委托
            Level2RequestId level2 = (dataModel.OrderType == OrderType.Buy) ? Level2RequestId.PACKET_ID_REQUEST_LEV2_BUYORDER : Level2RequestId.PACKET_ID_REQUEST_LEV2_SELLORDER;

            // A SuperTrade of 0 passes StringTable.Text62() as the third argument, and any other
            // value passes an empty string.
            var resultRequest = await service.RequestLevel2Data((int)level2, security, dataModel.SuperTrade == 0 ? StringTable.Text62() : string.Empty, StringTable.Text64(), null);

            IResponseMessage responseMessage = new ResponseMessage();
            responseMessage.Body.DataResponses.Add(resultRequest);
            return responseMessage;
        }

        public IParamsTable<IOrderQuoteParameter> GetRequestModel(IOrderQuoteParameter dataModel)
        {
            ParamsTable<IOrderQuoteParameter> paras = new ParamsTable<IOrderQuoteParameter>();
            // This reads Count directly, so Securities must be non-null here, and an empty list
            // yields a table with no request models.
            if (dataModel.Securities.Count > 0) paras.RequstModels.Add(dataModel);
            return paras;
        }

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestOrder;

        public string Name { get; set; } = UiStrings.Text03;
    }
}
