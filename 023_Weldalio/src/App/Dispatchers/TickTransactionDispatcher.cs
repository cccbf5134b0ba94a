/*
 * Requests tick-by-tick transaction detail for one security through RequestTransactionDetailV2. It
 * sends only a begin and end time, with no trade date, and wraps the reply in a SecurityResponse
 * for the TickParser in ParserOperation. GetRequestModel rejects more than one security but,
 * unlike the V1 dispatchers, runs no support check. A parameter set is either queued or left out
 * of both lists.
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

    internal class TickTransactionDispatcher : ITickMarketRequestDispatcher
    {
        /// <summary>
        /// Holds default(TradeClass) and changes only through SetTradeClass.
        /// </summary>
        private TradeClass tradeClass;

        public bool IsEnable { get; set; } = true;

        public ITickParser ParserOperation { get; set; } = new TickParser();

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestTick;

        public string Name { get; set; } = UiStrings.Text03;

        public TradeClass GetTradeClass() => tradeClass;

        public void SetTradeClass(TradeClass value) => tradeClass = value;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            DataCenter service = (DataCenter)dataCenter ?? DataCenter.Current;
            // As in TickTradeDispatcher, Securities must be non-empty and Fields and TimeRange
            // must be non-null, or these lines throw.
            var request = parameter.Securities.First();
            var fields = parameter.Fields.ToList();
            var endTime = parameter.TimeRange.EndTime;
            var beginTime = parameter.TimeRange.BeginTime;
            // StringTable.Text64() is the same trailing argument that OrderLevel2Dispatcher passes
            // to RequestLevel2Data.
            var resultRequest = await service.RequestTransactionDetailV2(request, fields, beginTime, endTime, StringTable.Text64());
            IResponseMessage responseMessage = new ResponseMessage();
            var tresponse = new SecurityResponse(request, resultRequest);
            responseMessage.Body.DataResponses.Add(tresponse);
            return responseMessage;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            if (dataModel.Securities.Count > 1)
            {
                throw new System.ArgumentException(StringTable.Text14());
            }
            ParamsTable<ITickQuoteParameter> paras = new ParamsTable<ITickQuoteParameter>();
            // Both Securities and Fields must be non-empty for the model to be queued. Otherwise
            // the returned table has nothing in RequstModels or UnRequstModels.
            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0) paras.RequstModels.Add(dataModel);
            return paras;
        }
    }
}
