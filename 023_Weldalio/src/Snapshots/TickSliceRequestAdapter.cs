/*
 * Two tick-data dispatchers turn a single-security tick query into one data-center request and
 * wrap the result as a response message. GetRequestModel acts as the gate: it rejects multiple
 * securities and only queues a query that has a security and fields. GetDataAsync then takes the
 * first security, fetches its data and returns one SecurityResponse. TradeDayTickDispatcher picks
 * the fetch call by TradeClassKind, while BaseTradeDayDispatcher hands the fetch to
 * RequestTradeHistoryAsync.
 */
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Snapshots
{
    /// <summary>
    /// 分时 复权
    /// </summary>
    class TradeDayTickDispatcher : ITickMarketRequestDispatcher
    {
        public TradeDayTickDispatcher()
        {
            IsEnable = true;
            ParserOperation = new TickParserV2();
            OwenerUId = ApiGuids.IntradayTick;
            Name = UiStrings.Text03;
        }

        public bool IsEnable { get; set; }

        public ITickParser ParserOperation { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        public TradeClass TradeClassKind { get; set; }

        /// <summary>
        /// This is resolved from the global service container on every access rather than cached,
        /// and it is only used when the end time is zero.
        /// </summary>
        private ITradeTimeProvider Provider => DataCenterService.Current.Resolve<ITradeTimeProvider>();


        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {

            // A null center falls back to the global instance, but a non-null center of another
            // IDataCenter type makes the cast throw.
            var center = (Weldalio.Core.DataCenter)dataCenter ?? Weldalio.Core.DataCenter.Current;
            // Only the first security is used. First throws on an empty list, and GetRequestModel
            // prevents that by never queuing such a query.
            var security = parameter.Securities.First();
            var actualSecurity = security.GetActualSecurityV2();
            var fields = parameter.Fields.ToList();
            long endTime = parameter.TimeRange.EndTime;
            long bt   = parameter.TimeRange.BeginTime ;
            // An end time of 0 means open-ended: it is replaced by the stop of the security's
            // trade session for TradeClassKind, converted to a Unix timestamp.
            if (endTime == 0)
            {
                var tradeDateTimepan = Provider.GetTradeTimeSpan(security, this.TradeClassKind);
                endTime = tradeDateTimepan.stop.DateTimeToUnixTimeStamp();
            }

            DataResponseV2 dataResponse;

            // The constructor does not set TradeClassKind, so it keeps the enum default unless a
            // caller assigns it. The pre/post-market path sends the listed security with the end
            // time first and the begin time made positive, e.g. -3600 becomes 3600, both cast to
            // int. The other path sends the resolved actual security with both times as strings,
            // begin first.
            if (TradeClassKind == TradeClass.PrePostMarkets)
            {
                dataResponse = await center.RequestTradeHistoryV2(security, (Int32)endTime, (Int32)Math.Abs(bt), fields);
            }
            else
            {
                dataResponse = await center.RequestUSABeforeOrAfterV2(actualSecurity, bt.ToString(), endTime.ToString(), fields);
            }

            return HandleContinueResult(security, dataResponse);
        }

        private IResponseMessage HandleContinueResult(Security security, DataResponseV2 dataResponse)
        {
            var response = new ResponseMessage();

            IResponse resp = new SecurityResponse(security, dataResponse);

            response.Body.DataResponses.Add(resp);

            return response;
        }

        /// <summary>
        /// This throws for more than one security, and a query with no securities or no fields
        /// yields an empty table, so nothing is requested.
        /// </summary>
        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            if (dataModel.Securities.Count > 1)
            {
                throw new ArgumentException(StringTable.Text14());
            }

            var paramsTable = new ParamsTable<ITickQuoteParameter>();

            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
                paramsTable.RequstModels.Add(dataModel);

            return paramsTable;
        }

    }
     

    /// <summary>
    /// 分时  原始数据 
    /// </summary>
    abstract partial class BaseTradeDayDispatcher : ITickMarketRequestDispatcher
    {
        /// <summary>
        /// OwenerUId is not assigned here, so each derived dispatcher must set it.
        /// </summary>
        protected BaseTradeDayDispatcher()
        {
            IsEnable = true;
            ParserOperation = new TickParserV2();
            Name = UiStrings.Text03;

        }

        public bool IsEnable { get; set; }

        public ITickParser ParserOperation { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        protected bool Flag { get; set; }

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            var center = (Weldalio.Core.DataCenter)dataCenter ?? Weldalio.Core.DataCenter.Current;
            var security = parameter.Securities.First();
            var fields = parameter.Fields.ToList();
            long endTime = parameter.TimeRange.EndTime;
            long bt = parameter.TimeRange.BeginTime ;


            // Unlike in TradeDayTickDispatcher, an end time of 0 is passed through unchanged
            // rather than defaulted to the session stop.
            var dataResponse = await RequestTradeHistoryAsync(center, security, (Int32)endTime, (Int32)Math.Abs(bt), fields);

            var response = new ResponseMessage();

            IResponse resp = new SecurityResponse(security, dataResponse);

            response.Body.DataResponses.Add(resp);

            return response;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            if (dataModel.Securities.Count > 1)
            {
                throw new ArgumentException(StringTable.Text14());
            }

            var paramsTable = new ParamsTable<ITickQuoteParameter>();

            if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
                paramsTable.RequstModels.Add(dataModel);

            return paramsTable;
        }
    }


}
