/*
 * Fetches trade history for one security through the data center's RequestTradeHistoryV1 call.
 * GetRequestModel first rejects parameters that name more than one security. It then routes the
 * parameter into RequstModels or UnRequstModels according to DataCenter.IsHqSupportV1Dispather.
 * GetDataAsync reads the fields and, when the parameter is also an ITickQuoteParameter, its time
 * range. Without a time range it sends begin and end 0 and the StringTable.Text62 date, and the
 * result is wrapped as a single SecurityResponse.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.BidAsk500Rank;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Response;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace App.Dispatchers2
{
    class BidAsk500RankTickDispatcher : IBidAsk500RankRequestDispatcher, IDivideParamters<IRealtimeQuoteParameters>
    {
        /// <summary>
        /// 该调度器是否可用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 证券分笔解析
        /// </summary>
        public IRankParser ParserOperation { get; set; } = new RankParser();
        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestBidAsk500Rank;
        /// <summary>
        /// 调度器中文名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text04;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IRealtimeQuoteParameters parameter)
        {
            // A null dataCenter falls back to DataCenter.Current, while any other implementation
            // than DataCenter makes the cast throw.
            var center = (DataCenter)dataCenter ?? DataCenter.Current;
            var response = new ResponseMessage();
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return response;
            }

            var security = parameter.Securities.First();
            // A null Fields becomes an empty list, so the call always receives a list.
            var quoteFields = parameter.Fields?.ToList() ?? new List<QuoteField>();
            IBaseTimeRange timeRange = null;
            // The time range is only reachable through ITickQuoteParameter. A plain
            // IRealtimeQuoteParameters leaves timeRange null, so begin and end are sent as 0.
            if (parameter is ITickQuoteParameter tickParameter)
            {
                timeRange = tickParameter.TimeRange;
            }
            // If timeRange is null, the whole ?. chain yields null and the StringTable.Text62
            // default is used. Otherwise TradeDate is formatted with its own ToString.
            var tradeDate = timeRange?.TradeDate.ToString() ?? StringTable.Text62();
            var dataResponse = await center.RequestTradeHistoryV1(security, quoteFields,
                                timeRange?.BeginTime ?? 0,
                                timeRange?.EndTime ?? 0,
                                tradeDate, 7177);

            var responseItem = new SecurityResponse(security, dataResponse);
            response.Body.DataResponses.Add(responseItem);
            return response;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters parameter)
        {
            // More than one security raises an ArgumentException here rather than being split. A
            // count of zero or one passes.
            if(parameter.Securities.Count > 1)
            {
                throw new System.ArgumentException(StringTable.GetString805());
            }
            var result = new ParamsTable<IRealtimeQuoteParameters>();
            // Parameters that the V1 check does not accept go to UnRequstModels instead of being
            // dropped.
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
            {
                result.RequstModels.Add(parameter);
            }
            else { result.UnRequstModels.Add(parameter); }
            return result;
        }
    }
}
