/*
 * Fetches intraday trend data over the V4 protocol. GetRequestModel turns the caller's parameters
 * into one V4 request object inside a DivideParamsTable. GetDataAsync then sends each parameter
 * object through CommonParseHelper.QueryDataV4Async with the HqBase service type and tag. The
 * responses from all calls are collected into one flat list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    internal class IntradayTrendV4Dispatcher : ITrendRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ITrendParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Trend.TrendV4ParserOperation();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            // Each query is awaited before the next one starts, so responses keep the order of
            // dataModelList; an empty list returns an empty result.
            foreach (var data in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async<ITrendQuotePamameters>(dataCenter, ServiceTypeV4.HqBase,
                    ProtocolV4TagsDefines.HqBase, data));
            }

            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var table = new DivideParamsTable<ITrendQuotePamameters>();
            table.RequstModels.Add(CreateModel(dataModel));
            return table;
        }

        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {
            // A count of 0 or 1 picks the single-security request type, while for example 3
            // securities pick the multi-security type; Securities must not be null or Count
            // throws.
            var result = source.Securities.Count <= 1
                ? new TrendIntradaySingleRequestParametersV4() as ITrendQuotePamameters
                : new TrendIntradayMultiRequestParametersV4();

            // Only Securities, Fields and TimeRange are carried over, so any other setting on
            // source is not present on the new request object.
            result.Securities = source.Securities;
            result.Fields = source.Fields;
            result.TimeRange = source.TimeRange;
            return result;
        }
    }
}
