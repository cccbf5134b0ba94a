/*
 * Handles pre-market trend requests over the V4 market protocol. GetRequestModel turns each
 * incoming request into one V4 parameter object, choosing the single-code or multi-code pre-market
 * type by security count. GetDataAsync sends each model in turn through the shared V4 query helper
 * on the HqBase service. The results are collected in request order, and the replies are read by
 * the V4 trend parser.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols
{
    class PreMarketTrendV4Dispatcher : ITrendRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.PreMarketTrend;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ITrendParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Trend.TrendV4ParserOperation();

        /// <summary>
        /// Models are queried one after another, awaiting each before the next, and every message
        /// from each query is appended.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.HqBase, ProtocolV4TagsDefines.HqBase, data));
            }
            return result;
        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            // The table holds exactly one model; pre-market trend requests are not split.
            var requestTable = new DivideParamsTable<ITrendQuotePamameters>();
            requestTable.RequstModels.Add(CreateModel(dataModel));
            return requestTable;
        }

        private static ITrendQuotePamameters CreateModel(ITrendQuotePamameters source)
        {

            // Zero or one security picks the single request type, for example one code gives
            // TrendPreMarketSingleRequestParametersV4, and two or more give the multi type.
            ITrendQuotePamameters single = source.Securities.Count <= 1 ? new TrendPreMarketSingleRequestParametersV4() as ITrendQuotePamameters : new TrendPreMarketMultiRequestParametersV4() as ITrendQuotePamameters;
            single.Securities = source.Securities;
            single.Fields = source.Fields;
            single.TimeRange = source.TimeRange;

            return single;
        }
    }
}
