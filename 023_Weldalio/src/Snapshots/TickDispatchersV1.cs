using Api.Quotes.OrdersLevel;
using App.Dispatchers;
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
using KlineRequests;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Snapshots
{
    /// <summary>
    /// 分时  复权
    /// </summary>
    class IntradayTickDispatcher : ITickMarketRequestDispatcher
    {
        // 默认是 盘前盘后 .
        public IntradayTickDispatcher()
        {
            IsEnable = true;
            ParserOperation = new TickParserV1();
            OwenerUId = ApiGuids.IntradayTick;
            Name = UiStrings.Text04;
            TradeClassKind = TradeClass.PrePostMarkets;
        }

        public bool IsEnable { get; set; }

        public ITickParser ParserOperation { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        public TradeClass TradeClassKind { get; set; }

        private ITradeTimeProvider Provider => DataCenterService.Current.Resolve<ITradeTimeProvider>();

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // A null dataCenter falls back to the shared DataCenter.Current; a non-null one must
            // be a Weldalio.Core.DataCenter or the cast throws.
            var center = (Weldalio.Core.DataCenter)dataCenter ?? Weldalio.Core.DataCenter.Current;
            // First() throws on an empty Securities list; GetRequestModel only guards against more
            // than one security, so callers must supply exactly one.
            var security = parameter.Securities.First();
            var fields = parameter.Fields.ToList();
            long endTime = parameter.TimeRange.EndTime;
            // Both branches of this conditional yield BeginTime, so a zero or negative begin time
            // is passed on unchanged.
            long bt = parameter.TimeRange.BeginTime > 0 ? parameter.TimeRange.BeginTime : parameter.TimeRange.BeginTime;

            // The trade date is sent as text in its default ToString form, and end time is passed
            // as given, with no fill-in when it is zero.
            var dataResponse = await center.RequestTradeHistoryV1(security, fields, bt, endTime, parameter.TimeRange.TradeDate.ToString(), PeriodV1.TradeDetails);

            var response = new ResponseMessage();

            IResponse resp = new SecurityResponse(security, dataResponse);

            response.Body.DataResponses.Add(resp);

            return response;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            // Only single-security requests are accepted; two or more throw rather than being
            // split.
            if (dataModel.Securities.Count > 1)
            {
                throw new ArgumentException(StringTable.Text14());
            }

            var paramsTable = new ParamsTable<ITickQuoteParameter>();

            // Requests the V1 path cannot serve go to UnRequstModels instead of being dropped, so
            // another dispatcher can pick them up.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                paramsTable.RequstModels.Add(dataModel);
            }
            else
            {
                paramsTable.UnRequstModels.Add(dataModel);
            }

            return paramsTable;
        }
    }

    /// <summary>
    /// 分时  原始数据 
    /// </summary>
    abstract partial class BaseTickDispatcher : ITickMarketRequestDispatcher
    {
        /// <summary>
        /// Subclasses must set OwenerUId themselves; only the parser, name and enabled flag get
        /// defaults.
        /// </summary>
        protected BaseTickDispatcher()
        {
            IsEnable = true;
            ParserOperation = new TickParserV1();
            Name = UiStrings.Text04;
        }

        public bool IsEnable { get; set; }

        public ITickParser ParserOperation { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        protected bool Flag
        {
            get; set;
        }

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            var center = (Weldalio.Core.DataCenter)dataCenter ?? Weldalio.Core.DataCenter.Current;
            var security = parameter.Securities.First();
            var fields = parameter.Fields.ToList();
            long endTime = parameter.TimeRange.EndTime;
            long bt = parameter.TimeRange.BeginTime;

            // The end time is narrowed to Int32 here; a value above Int32.MaxValue would wrap
            // instead of failing.
            var dataResponse = await RequestTradeTickDataAsync(center, security, fields, bt, (Int32)endTime, parameter.TimeRange.TradeDate);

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

            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                // The if has no braces, so the Add below is its body: a supported request with no
                // securities or no fields lands in neither list.
                if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)

                    paramsTable.RequstModels.Add(dataModel);
            }
            else
            {
                paramsTable.UnRequstModels.Add(dataModel);
            }

            return paramsTable;
        }
    }
}
