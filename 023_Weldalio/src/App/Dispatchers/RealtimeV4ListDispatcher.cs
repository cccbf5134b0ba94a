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

    /// <summary>
    /// Builds V4 calculation or extended-snapshot requests and runs one V4 query per model.
    /// GetRequestModel passes the model to QuoteParamsHelper.GetRealtimeParams with
    /// SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByPostMarketList and SplitDataModel.
    /// GetDataAsync sends each resulting model as ServiceTypeV4.Realtime through
    /// CommonParseHelper.QueryDataV4Async. It uses the same parser interface as
    /// RealtimeV4Dispatcher and differs only in the field selector and the request types it
    /// creates.
    /// </summary>
    internal class RealtimeV4ListDispatcher : IRealtimeRequestDispatcher
    {
        private IRealtimeV4ParserOperation m_ParserOperation;

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = UiStrings.Text09;

        /// <summary>
        /// Resolved once and then reused from m_ParserOperation.
        /// </summary>
        public IRealtimeParser ParserOperation => this.m_ParserOperation ?? (this.m_ParserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>());

        public Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var responseMessages = new List<IResponseMessage>();
            // Each model is queried in turn; every message a query returns is appended in model
            // order.
            foreach (var dataModel in dataModelList)
            {
                responseMessages.AddRange(await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.Realtime, StringTable.Text161(), dataModel));
            }
            return responseMessages;
        }

        /// <summary>
        /// SplitDataModel is handed over as the factory for request objects; this class does not
        /// call it directly.
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        => QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByPostMarketList, SplitDataModel);

        /// <summary>
        /// Always produces one request: two or more securities become a LastCalcRequest, and one or
        /// zero become a LastExtSnapshotRequest. Both are built from the same securities and fields
        /// collections.
        /// </summary>
        private List<IRealtimeQuoteParameters> SplitDataModel(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var dataModels = new List<IRealtimeQuoteParameters>();
            if (securities.Count > 1)
            {
                dataModels.Add(new LastCalcRequest(securities, fields));
            }
            else
            {
                dataModels.Add(new LastExtSnapshotRequest(securities, fields));
            }
            return dataModels;
        }
    }
}
