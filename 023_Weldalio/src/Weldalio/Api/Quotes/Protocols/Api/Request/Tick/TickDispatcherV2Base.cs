/*
 * Shared request flow for single-security tick queries, with the backend call left to subclasses.
 * GetDataAsync resolves the data center and converts the time range from milliseconds to seconds.
 * It hands the result to DoRequest and wraps the response with the requested security in a
 * response message. Unlike TickDispatcherV2, it does not fill a missing end time, so zero reaches
 * DoRequest.
 */
using Weldalio.Api.Quotes.Protocols.Api.Request.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick
{
    abstract partial class TickDispatcherV2Base : ITickMarketRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public Weldalio.Core.Interfaces.Parser.ITickParser ParserOperation { get; set; } = new TickV2Parser();

        /// <summary>
        /// Subclasses receive the end in seconds (0 when none was given) and the start as a
        /// non-negative int, because its sign is dropped before the call.
        /// </summary>
        protected abstract Task<DataResponseV2> DoRequest(DataCenter dataCenter, Security security, int endTime, int startOrOffset, System.Collections.Generic.List<QuoteField> fields);

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // A null data center falls back to the current shared one; an argument of any type
            // other than DataCenter fails the cast.
            var actualDataCenter = (DataCenter)dataCenter ?? DataCenter.Current;
            var sec = parameter.Securities.First();
            var fields = parameter.Fields.ToList();
            var endTime = (parameter as ITimeRangeHolder).TimeRange.EndTime;
            // Positive values are milliseconds, so 1700000000999 becomes 1700000000; zero or
            // negative values pass through.
            long endTimeStamp = endTime > 0 ? (endTime / 1000) : endTime;

            var startTime = (parameter as ITimeRangeHolder).TimeRange.BeginTime;
            long startOrOffset = startTime > 0 ? startTime / 1000 : startTime;

            // Math.Abs makes a negative begin such as -20 arrive as 20, and both values are
            // narrowed to int.
            var response = await DoRequest(actualDataCenter, sec, (int)endTimeStamp, (int)Math.Abs(startOrOffset), fields);

            var respMsg = new ResponseMessage();
            var respWrapper = new UsStockResponseWrapper(sec, response);
            respMsg.Body.DataResponses.Add(respWrapper);
            return respMsg;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            // Only one security per request is allowed: more than one throws, and an empty
            // security or field list leaves the table empty.
            if (dataModel.Securities.Count > 1)
            {
                throw new ArgumentException("Tick not surpported muilti codes!");
            }
            var divdeTable = new DivideParamsTable<ITickQuoteParameter>();
            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
                divdeTable.RequstModels.Add(dataModel);
            return divdeTable;
        }
    }
}
