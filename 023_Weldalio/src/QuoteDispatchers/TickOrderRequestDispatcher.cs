/*
 * Serves level-2 tick-order requests by forwarding one security at a time to the DataCenter.
 * GetRequestModel turns a parameter that has securities into a one-entry ParamsTable. GetDataAsync
 * sends that entry's first security, fields, time bounds and persistence flag through
 * RequestLevel2OredrV2 and returns the reply as a SecurityResponse inside a new ResponseMessage.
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
    /// V2 版的 TickOrder 请求调度器
    /// </summary>
    internal class Level2OrderDispatcher : ITickOrderRequestDispatcher, IDivideParamters<ITickQuoteParameter>
    {
        public bool IsEnable { get; set; } = true;

        public ITickParser ParserOperation { get; set; } = new App.Dispatchers.TickParser();

        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestOrderTick;

        public string Name { get; set; } = UiStrings.Text03;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // Casting a null argument gives null, which falls back to DataCenter.Current.
            var dc = (DataCenter)dataCenter ?? DataCenter.Current;
            var responseMsg = new ResponseMessage();

            // An empty or null securities list short-circuits to a response message with no data
            // responses.
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return responseMsg;
            }

            // Securities after the first are ignored by this request.
            var security = parameter.Securities.First();
            // A missing time range falls back to zero times.
            var beginTime = parameter.TimeRange?.BeginTime ?? 0;
            var endTime = parameter.TimeRange?.EndTime ?? 0;
            // The request is persistent only when begin and end are both zero. For example, begin
            // -300 with end 0 is a bounded request whose begin goes out as "300".
            var isPersistentRequest = beginTime == endTime && endTime == 0;

            // Missing fields are sent as an empty list rather than null.
            var response = await dc.RequestLevel2OredrV2(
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
            // No split is made: a parameter with one or more securities becomes the only request
            // model.
            if (parameter.Securities.Count > 0)
                result.RequstModels.Add(parameter);

            return result;
        }
    }
}
