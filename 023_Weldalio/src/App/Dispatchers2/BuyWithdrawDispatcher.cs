/*
 * Requests trade history for one security through RequestTradeHistoryV1, passing the tick
 * parameter's fields, time window and trade date. GetRequestModel sorts the parameter into
 * RequstModels or UnRequstModels by DataCenter.IsHqSupportV1Dispather and sets no limit on the
 * number of securities. GetDataAsync, however, sends only the first one. A null or empty security
 * list returns an empty response without calling the data center.
 */
using Weldalio.Api;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request.BuyWithdraw;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces.Response;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace App.Dispatchers2
{
    class BuyWithdrawDispatcher : IBuyWithdrawRequestDispatcher, IDivideParamters<ITickQuoteParameter>
    {
        /// <summary>
        /// 该调度器是否可用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 证券分笔解析
        /// </summary>
        public ITickParser ParserOperation { get; set; } = new TickReplyParser();
        /// <summary>
        /// Shares its OwenerUId with Level2BuyWithdrawDispatcher, which uses a different parser and
        /// a different data center call.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestBuyWithdraw;
        /// <summary>
        /// 调度器中文名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text04;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {

            // A null dataCenter falls back to DataCenter.Current, and a non-DataCenter
            // implementation makes the cast throw.
            var center = (DataCenter)dataCenter ?? DataCenter.Current;
            var response = new ResponseMessage();
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return response;
            }

            var security = parameter.Securities.First();
            // A null Fields is sent as an empty list.
            var quoteFields = parameter.Fields?.ToList() ?? new List<QuoteField>();
            // Without a TimeRange, the trade date falls back to StringTable.Text62 and the begin
            // and end times below fall back to 0.
            var tradeDate = parameter.TimeRange?.TradeDate.ToString() ?? StringTable.Text62();
            // The argument pattern matches BidAsk500RankTickDispatcher's call except for the final
            // number, and TimeRange is read directly because the parameter type already carries
            // it.
            var dataResponse = await center.RequestTradeHistoryV1(security, quoteFields,
                parameter.TimeRange?.BeginTime ?? 0,
                parameter.TimeRange?.EndTime ?? 0,
                tradeDate, 7170);
            var responseItem = new SecurityResponse(security, dataResponse);
            response.Body.DataResponses.Add(responseItem);
            return response;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var result = new ParamsTable<ITickQuoteParameter>();
            // Unlike BidAsk500RankTickDispatcher, several securities are accepted here and only
            // split by the V1 check.
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
                result.RequstModels.Add(parameter);
            else
                result.UnRequstModels.Add(parameter);
            return result;
        }
    }
}
