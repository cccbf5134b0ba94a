/*
 * Answers a level-2 sell-withdraw tick request for one security. GetRequestModel passes the
 * parameter through as a single request model when it lists securities. GetDataAsync then turns
 * that parameter's first security, fields and time range into one DataCenter call and wraps the
 * reply in a ResponseMessage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.SellWithdraw;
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
    internal class SellWithdrawDispatcher2 : ISellWithdrawRequestDispatcher, IDivideParamters<ITickQuoteParameter>
    {
        public bool IsEnable { get; set; } = true;

        public ITickParser ParserOperation { get; set; } = new App.Dispatchers.TickParser();

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestSellWithdraw;

        public string Name { get; set; } = UiStrings.Text03;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // A null data center gives null from the cast, so the shared DataCenter.Current is
            // used in its place.
            var dc = (DataCenter)dataCenter ?? DataCenter.Current;
            var responseMsg = new ResponseMessage();

            // With no securities the data center is not called, and an empty response message is
            // returned.
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return responseMsg;
            }

            // Only the first security is requested, and any others in the list are not sent.
            var security = parameter.Securities.First();
            var beginTime = parameter.TimeRange?.BeginTime ?? 0;
            var endTime = parameter.TimeRange?.EndTime ?? 0;
            // Both times zero, as when TimeRange is null, marks a persistent request, while begin
            // 0 with end 93000 does not.
            var isPersistentRequest = beginTime == endTime && endTime == 0;

            // The begin time is sent as its absolute value, so -5 and 5 both go out as "5". Null
            // fields become an empty list.
            var response = await dc.RequestLevel2OneByeOneV2(
                222,
                security,
                parameter.Fields?.ToList() ?? new System.Collections.Generic.List<QuoteField>(),
                isPersistentRequest,
                Math.Abs(beginTime).ToString(),
                endTime.ToString(),
                StringTable.Text64());

            var queryResult = new SecurityResponse(security, response);
            responseMsg.Body.DataResponses.Add(queryResult);
            return responseMsg;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var result = new ParamsTable<ITickQuoteParameter>();
            // The parameter is kept whole as one request model, and one with an empty securities
            // list yields an empty table.
            if (parameter.Securities.Count > 0)
                result.RequstModels.Add(parameter);

            return result;
        }
    }
}
