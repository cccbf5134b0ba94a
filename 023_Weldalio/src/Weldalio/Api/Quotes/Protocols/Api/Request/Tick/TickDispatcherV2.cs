/*
 * Serves one-shot tick history requests for a single security. GetRequestModel checks the query
 * and passes it through. GetDataAsync turns the query's millisecond time range into seconds and
 * fills a missing end time from the session close for TradeClass. It then calls one of two
 * data-center requests depending on TradeClass. The raw response is wrapped, together with the
 * requested security, in a response message.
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
    partial class TickDispatcherV2 : ITickMarketRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayTick;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public Weldalio.Core.Interfaces.Parser.ITickParser ParserOperation { get; set; } = new TickV2Parser();

        /// <summary>
        /// The session whose ticks are requested; its close ends a request without an end time.
        /// </summary>
        public TradeClass TradeClass { get; set; } = TradeClass.Intraday;

        /// <summary>
        /// The provider is resolved from the service locator on every access rather than cached, so
        /// it reflects whatever provider is registered at call time.
        /// </summary>
        ITradeTimeProvider _tradeTimeProvider => DataCenterService.Current.Resolve<ITradeTimeProvider>();

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // The argument must be a DataCenter or null; null falls back to the shared current
            // instance.
            var actualDataCenter = (DataCenter)dataCenter ?? DataCenter.Current;
            // Only the first security is used, because GetRequestModel refuses more than one; an
            // empty list would make First throw.
            var sec = parameter.Securities.First();
            var targetSecurity = sec.GetActualSecurityV2();
            var fields = parameter.Fields.ToList();
            var endTime = (parameter as ITimeRangeHolder).TimeRange.EndTime;
            // Positive times are taken as milliseconds and cut to seconds, so 1700000000123
            // becomes 1700000000; zero or negative values pass through unchanged.
            long endTimeStamp = endTime > 0 ? (endTime / 1000) : endTime;

            var startTime = (parameter as ITimeRangeHolder).TimeRange.BeginTime;
            // A non-positive begin time is kept as it is, so a negative value can act as an offset
            // instead of a start instant.
            long startOrOffset = startTime > 0 ? startTime / 1000 : startTime;

            //如果没有指定终止时间，则为当前交易时段的收盘时间
            if (endTimeStamp == 0)
            {
                // When no end was given (still zero after the conversion above), it is replaced by
                // the stop of this security's session span for TradeClass.
                var tradetime = _tradeTimeProvider.GetTradeTimeSpan(sec, TradeClass);
                endTimeStamp = WeldalioHelper.DateTimeToUnixTimeStamp(tradetime.stop);
            }

            DataResponseV2 response = null;
            if (TradeClass == TradeClass.QMT)
            {
                // This path casts both values to int and drops the sign of the start, so an offset
                // of -50 is sent as 50.
                response = await actualDataCenter.RequestTradeHistoryV2(sec, (int)endTimeStamp, (int)Math.Abs(startOrOffset), fields);
            }
            else
            {
                // Other sessions use the converted security and pass the signed start and the end
                // as strings.
                response = await actualDataCenter.RequestUSABeforeOrAfterV2(targetSecurity, startOrOffset.ToString(), endTimeStamp.ToString(), fields);
            }

            var respMsg = new ResponseMessage();
            var respWrapper = new UsStockResponseWrapper(sec, response);
            respMsg.Body.DataResponses.Add(respWrapper);
            return respMsg;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            // More than one security throws; no securities or no fields gives an empty table, so
            // no request is made.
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
