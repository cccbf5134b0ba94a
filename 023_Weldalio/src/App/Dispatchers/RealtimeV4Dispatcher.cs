/*
 * Builds V4 snapshot requests and runs one V4 query per model. GetRequestModel hands the incoming
 * model to QuoteParamsHelper.GetRealtimeParams together with SubscriptionUtils.BuildMarketsParam,
 * FieldSelector.SplitByHqFinance and SplitDataModel, which turns a set of securities and fields
 * into request objects. GetDataAsync later sends each resulting model through
 * CommonParseHelper.QueryDataV4Async as ServiceTypeV4.Realtime and collects every returned
 * message.
 */
namespace App.Dispatchers
{
    using Snapshots;
    using KlineRequests;
    using Api.Quotes.OrdersLevel;
    using App.Parsing;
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
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class RealtimeV4Dispatcher : IRealtimeRequestDispatcher
    {
        private IRealtimeV4ParserOperation m_ParserOperation;

        public bool IsEnable { get; set; } = true;
        public string Name { get; set; } = UiStrings.Text01;
        /// <summary>
        /// The parser is resolved on first read and kept in m_ParserOperation for later reads.
        /// </summary>
        public IRealtimeParser ParserOperation => this.m_ParserOperation ?? (this.m_ParserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>());
        public Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var responseMessages = new List<IResponseMessage>();
            // Queries are awaited one after another, so the returned messages keep the order of
            // dataModelList.
            foreach (var dataModel in dataModelList)
            {
                responseMessages.AddRange(await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.Realtime, StringTable.Text161(), dataModel));
            }
            return responseMessages;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        => QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByHqFinance, SplitDataModel);

        /// <summary>
        /// Always returns exactly one request, chosen by security count: 3 securities give a
        /// MultiLastSnapshotRequest, while 1 gives a LastSnapshotRequest. An empty collection also
        /// fails the Count &gt; 1 test and gets LastSnapshotRequest.
        /// </summary>
        private List<IRealtimeQuoteParameters> SplitDataModel(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var dataModels = new List<IRealtimeQuoteParameters>();
            if (securities.Count > 1)
            {
                dataModels.Add(new MultiLastSnapshotRequest(securities, fields));
            }
            else
            {
                dataModels.Add(new LastSnapshotRequest(securities, fields));
            }
            return dataModels;
        }
    }
}
