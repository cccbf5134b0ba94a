using System;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.L2TickOrder;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Snapshots;

namespace QuoteDispatchers
{
    /// <summary>
    /// TickOrder 的请求调度器
    /// </summary>
    internal class TickOrderDispatcher : ITickOrderRequestDispatcher, IDivideParamters<ITickQuoteParameter>
    {
        public bool IsEnable { get; set; } = true;

        public ITickParser ParserOperation { get; set; } = new TickReplyParser();

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestOrderTick;

        public string Name { get; set; } = UiStrings.Text04;

        /// <summary>
        /// Returns an empty message when no security is given, otherwise one reply for the first
        /// security only.
        /// </summary>
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            var dc = (DataCenter)dataCenter ?? DataCenter.Current;
            var responseMsg = new ResponseMessage();

            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return responseMsg;
            }

            var security = parameter.Securities.First();
            // Fields and time range may be null here; they fall back to an empty field list and
            // zero times.
            var fields = parameter.Fields?.ToList() ?? new System.Collections.Generic.List<QuoteField>();
            // With no time range the trade date falls back to a fixed string from the string
            // table.
            var startDate = parameter.TimeRange?.TradeDate.ToString() ?? StringTable.Text62();

            var response = await dc.RequestTradeHistoryV1(
                security,
                fields,
                parameter.TimeRange?.BeginTime ?? 0,
                parameter.TimeRange?.EndTime ?? 0,
                startDate,
                7175);

            var queryResult = new SecurityResponse(security, response);
            responseMsg.Body.DataResponses.Add(queryResult);
            return responseMsg;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            // This dispatcher handles at most one security, so a multi-security request is
            // rejected outright.
            if (parameter.Securities.Count > 1)
            {
                throw new ArgumentException(StringTable.GetString771());
            }

            var result = new ParamsTable<ITickQuoteParameter>();
            // Securities the quote service can serve through the V1 path are requested; the rest
            // go to the unrequested list.
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
            {
                result.RequstModels.Add(parameter);
            }
            else
            {
                result.UnRequstModels.Add(parameter);
            }

            return result;
        }
    }
}
