/*
 * Serves pre-market realtime quote requests with pre-market snapshot request types, following the
 * same pattern as the post-market dispatcher. GetRequestModel prepares the parameters through
 * QuoteParamsHelper. GetDataAsync runs each request through the V4 one-item-one-field query and
 * joins the replies into one list. Its display name comes from the same UiStrings entry that the
 * post-market dispatcher uses.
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
using System.Threading.Tasks;

namespace App.Parsing
{
    internal class PreMarketRealtimeDispatcher : IRealtimeRequestDispatcher, IDataDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        private IRealtimeParser _parserOperation;

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = UiStrings.Text01;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // Resolved from DataCenterService.Current on first access and then cached; a null
                // result causes another resolve on the next access.
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }

                return _parserOperation;
            }
        }

        public System.Guid OwenerUId { get; set; } = ApiGuids.PreMarketRealtime;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var dataResponseMessageList = new List<IResponseMessage>();

            // Each request is awaited before the next one starts, so the replies follow the order
            // of the requests; an empty input gives an empty list.
            foreach (var dataModel in dataModelList)
            {
                //针对具体的请求，调用数据获取接口
                dataResponseMessageList.AddRange(await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.one_item_one_field, StringTable.Text161(), dataModel));
            }

            return dataResponseMessageList;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByHqFinance, ((securities, fields) =>
            {
                var dataModelList = new List<IRealtimeQuoteParameters>();
                // Two or more securities select PreMarketMultiLastSnapshotRequest, and zero or one
                // select PreMarketLastSnapshotRequest; each split produces one request that
                // carries all of its fields.
                if (securities.Count > 1)
                {
                    dataModelList.Add(new PreMarketMultiLastSnapshotRequest(securities, fields));
                }
                else
                {
                    dataModelList.Add(new PreMarketLastSnapshotRequest(securities, fields));
                }

                return dataModelList;
            }));
        }
    }
}
