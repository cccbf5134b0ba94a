/*
 * Requests order-by-order trade history for one security through the V1 history call, choosing the
 * request code from the order side. GetRequestModel rejects parameter sets with more than one
 * security. It sorts the rest into RequstModels or UnRequstModels, depending on whether
 * DataCenter.IsHqSupportV1Dispather accepts the securities. GetDataAsync then issues a single
 * RequestTradeHistoryV1 call and places its raw result in the response body.
 */
namespace App.Dispatchers
{
    using System;
    using System.Collections.Generic;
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

    internal class OrderQuoteDispatcher : IOrderRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public IOrderReplyParser ParserOperation { get; set; } = new OrderReplyParser();

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IOrderQuoteParameter dataModel)
        {
            DataCenter service = (DataCenter)dataCenter ?? DataCenter.Current;
            // The message is created before the guard, so the empty-securities path returns this
            // same message still empty.
            IResponseMessage responseMessage = new ResponseMessage();
            if (dataModel.Securities == null || !dataModel.Securities.Any())
            {
                return responseMessage;
            }

            var request = dataModel.Securities.First();
            // Missing inputs get defaults instead of being rejected: null Fields becomes an empty
            // list, and a null TimeRange gives trade date StringTable.Text62() with begin and end
            // times of 0.
            var fields = dataModel.Fields?.ToList() ?? new List<QuoteField>();
            var tradeTime = dataModel.TimeRange?.TradeDate.ToString() ?? StringTable.Text62();

            // Buy sends code 7173, and every other OrderType sends 7174.
            var resultRequest = await service.RequestTradeHistoryV1(request, fields, dataModel.TimeRange?.BeginTime ?? 0, dataModel.TimeRange?.EndTime ?? 0, tradeTime, dataModel.OrderType == OrderType.Buy ? (ushort)7173 : (ushort)7174);
            responseMessage.Body.DataResponses.Add(resultRequest);
            return responseMessage;
        }

        public IParamsTable<IOrderQuoteParameter> GetRequestModel(IOrderQuoteParameter dataModel)
        {
            // Only a count above one throws, so an empty list still reaches
            // IsHqSupportV1Dispather.
            if (dataModel.Securities.Count > 1)
            {
                throw new System.ArgumentException(StringTable.Text13());
            }
            ParamsTable<IOrderQuoteParameter> paras = new ParamsTable<IOrderQuoteParameter>();
            // Parameter sets that are not accepted are kept in UnRequstModels rather than dropped.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                paras.RequstModels.Add(dataModel);
            }
            else
            {
                paras.UnRequstModels.Add(dataModel);
            }
            return paras;
        }

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestOrder;

        public string Name { get; set; } = UiStrings.Text04;
    }
}
