/*
 * Serves post-market realtime quote requests through the V4 one-item-one-field query.
 * BuildParamsTables applies GetRequestModel to each incoming request. GetRequestModel gives
 * QuoteParamsHelper three things: the market-parameter builder, the quote/finance field splitter,
 * and a factory that picks a multi-security or single-security last-snapshot request. GetDataAsync
 * then queries each request in turn and joins the replies into one list. The parser is resolved
 * from the current DataCenterService the first time it is used.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Text;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using KlineRequests;
using Snapshots;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Parsing
{
    internal class PostMarketRealtimeDispatcher : IRealtimeRequestDispatcher, IDataDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        private IRealtimeParser _parserOperation;

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = UiStrings.Text01;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // Resolved on first access and then cached; if the resolve returns null, it is
                // tried again on the next access.
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }

                return _parserOperation;
            }
        }

        public System.Guid OwenerUId { get; set; } = ApiGuids.PostMarkeRealtimet;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var dataResponseMessageList = new List<IResponseMessage>();

            // Requests run one at a time, so the replies keep the order of the requests; an empty
            // list gives an empty result.
            foreach (var dataModel in dataModelList)
            {
                //针对具体的请求，调用数据获取接口
                dataResponseMessageList.AddRange(await
                    Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.one_item_one_field,
                        StringTable.Text161(), dataModel));
            }

            return dataResponseMessageList;
        }

        /// <summary>
        /// Produces one params table per request, in the same order as the input.
        /// </summary>
        public IList<IParamsTable<IRealtimeQuoteParameters>> BuildParamsTables(IList<IRealtimeQuoteParameters> enumerable)
        {
            return enumerable.Select(BuildParamsTable).ToList();
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByHqFinance, ((securities, fields) =>
            {
                var dataModelList = new List<IRealtimeQuoteParameters>();
                // More than one security selects the multi-security snapshot request, and one or
                // zero securities select the single-security form. In both cases each split yields
                // exactly one request that carries all of its fields.
                if (securities.Count > 1)
                {
                    dataModelList.Add(new PostMarketMultiLastSnapshotRequest(securities, fields));
                }
                else
                {
                    dataModelList.Add(new PostMarketLastSnapshotRequest(securities, fields));
                }

                return dataModelList;
            }));
        }

        private IParamsTable<IRealtimeQuoteParameters> BuildParamsTable(IRealtimeQuoteParameters obj)
        {
            return GetRequestModel(obj);
        }
    }
}
