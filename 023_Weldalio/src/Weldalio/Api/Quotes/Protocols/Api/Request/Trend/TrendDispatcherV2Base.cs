/*
 * Shared base for V2 trend dispatchers. GetRequestModel passes the caller's parameter object
 * through unchanged in a DivideParamsTable. GetDataAsync starts one DoRequest per security across
 * every parameter object and runs them all concurrently. Each response is wrapped with the
 * security it was requested for, then placed in its own ResponseMessage. Subclasses supply
 * OwenerUId in their constructors and implement DoRequest.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    internal abstract partial class TrendDispatcherV2Base : ITrendRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// It has no default here, and each subclass shown assigns it in its constructor.
        /// </summary>
        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public Weldalio.Core.Interfaces.Parser.ITrendParser ParserOperation { get; set; } = new TrendV2ParserOperation();

        /// <summary>
        /// It is called once per security and must return that security's raw V2 response.
        /// </summary>
        protected abstract Task<Weldalio.Core.Protocols.DataResponseV2> DoRequest(DataCenter dataCenter, Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange);

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var table = new DivideParamsTable<ITrendQuotePamameters>();
            table.RequstModels.Add(dataModel);
            return table;
        }

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            IList<IResponseMessage> result = new List<IResponseMessage>();

            var tasks = new List<Task<UsStockResponseWrapper>>();
            // A null argument falls back to DataCenter.Current, while a non-null IDataCenter that
            // is not a DataCenter makes the cast throw.
            var actualDataCenter = (DataCenter)dataCenter ?? DataCenter.Current;
            foreach (var data in dataModelList)
            {
                foreach (var sec in data.Securities)
                {
                    tasks.Add(RequestInternal(actualDataCenter, sec, data.Fields, data.TimeRange));
                }
            }

            // WhenAll keeps the task order, so the messages follow model order and then security
            // order; for example, models with 2 and 3 securities give 5 messages. If any request
            // faults, this await throws and no messages are returned.
            var wrappers = await Task.WhenAll(tasks);
            foreach (var resp in wrappers)
            {
                ResponseMessage responseMessage = new ResponseMessage();
                responseMessage.Body.DataResponses.Add(resp);
                result.Add(responseMessage);
            }

            return result;

        }

        private async Task<UsStockResponseWrapper> RequestInternal(DataCenter dataCenter, Core.Security security, IReadOnlyCollection<Core.QuoteField> fields, IBaseTimeRange timeRage)
        {
            var response = await DoRequest(dataCenter, security, fields, timeRage);

            // Pairing happens here because DoRequest's response alone does not say which security
            // it belongs to.
            UsStockResponseWrapper wrapper = new UsStockResponseWrapper(security, response);
            return wrapper;
        }
    }
}
