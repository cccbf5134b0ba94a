/*
 * Requests tick-by-tick trade history for one security through RequestTradeHistoryV1 with request
 * code 7169. It pairs the reply with the requested security in a SecurityResponse for the
 * TickReplyParser. GetRequestModel applies the same single-security limit and V1 routing as
 * OrderQuoteDispatcher.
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
    using global::Snapshots;

    internal class TickTradeDispatcher : ITickMarketRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public ITickParser ParserOperation { get; set; } = new TickReplyParser();

        /// <summary>
        /// This dispatcher shares OwenerUId ApiGuids.L2RequestTick with TickTransactionDispatcher,
        /// and its Name UiStrings.Text04 with OrderQuoteDispatcher.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestTick;

        public string Name { get; set; } = UiStrings.Text04;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            DataCenter service = (DataCenter)dataCenter ?? DataCenter.Current;
            // There is no null or empty guard here: Securities must hold at least one entry or
            // First throws, and Fields and TimeRange must be non-null.
            var request = parameter.Securities.First();
            var fields = parameter.Fields.ToList();

            // The trade date is sent as TradeDate.ToString(), while the begin and end times are
            // passed through unchanged.
            var dataResponse = await service.RequestTradeHistoryV1(request, fields, parameter.TimeRange.BeginTime, parameter.TimeRange.EndTime, parameter.TimeRange.TradeDate.ToString(), 7169);
            // Wrapping the reply keeps the requested security alongside it in the response body.
            var resultRequest = new SecurityResponse(request, dataResponse);
            IResponseMessage responseMessage = new ResponseMessage();
            responseMessage.Body.DataResponses.Add(resultRequest);
            return responseMessage;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            // More than one security throws with StringTable.Text14(). Zero or one security is
            // routed by IsHqSupportV1Dispather into RequstModels or UnRequstModels.
            if (dataModel.Securities.Count > 1)
            {
                throw new System.ArgumentException(StringTable.Text14());
            }
            ParamsTable<ITickQuoteParameter> paras = new ParamsTable<ITickQuoteParameter>();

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
    }
}
