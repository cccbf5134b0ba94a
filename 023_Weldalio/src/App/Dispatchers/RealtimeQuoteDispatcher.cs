/*
 * Sends realtime quote requests as V4 RtSh requests to the data center, one call per parameter
 * set. GetRequestModel groups securities with SubscriptionUtils.BuildMarketsParam and splits
 * fields with FieldSelector.SplitByIdRange. QuoteParamsHelper then wraps each pair as a
 * RealFundFlowRequest. GetDataAsync serializes each set and awaits its request before starting the
 * next, so responses come back in input order.
 */
namespace App.Dispatchers
{
    internal class RealtimeQuoteDispatcher : Weldalio.Core.Interfaces.Dispatcher.IRealtimeRequestDispatcher
    {
        private Weldalio.Core.Interfaces.Parser.IRealtimeParser _parserOperation;

        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = App.Parsing.UiStrings.Text13;


        /// <summary>
        /// Resolved from the current service on first access, then cached for this instance.
        /// </summary>
        public Weldalio.Core.Interfaces.Parser.IRealtimeParser ParserOperation => _parserOperation ??= Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.Resolve<Weldalio.Api.Quotes.Protocols.IRealtimeV4ParserOperation>();


        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;


        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<Weldalio.Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, System.Collections.Generic.IList<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> dataModelList)
        {
            var responses = new System.Collections.Generic.List<Weldalio.Core.Interfaces.Dto.IResponseMessage>();
            // An empty list gives an empty result; each response sits at the same index as its
            // parameter set.
            foreach (var mode in dataModelList)
            {


                // The parameter set must implement ISerializer, or the direct cast throws
                // InvalidCastException.
                var serialize = Weldalio.Serialization.WeldalioSerialization.ToSerializer((Weldalio.Serialization.ISerializer)mode);
                responses.Add(await dataCenter.RequestDataV4Async(App.Text.StringTable.Text161(), Weldalio.Core.Interfaces.ServiceTypeV4.RtSh, serialize));

            }
            return responses;
        }

        public Weldalio.Core.Interfaces.Interface.Param.IParamsTable<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> GetRequestModel(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters dataModel)
        {

            // Each securities and fields pair from the helper becomes one RealFundFlowRequest in a
            // one-item list.
            return Api.Quotes.OrdersLevel.QuoteParamsHelper.GetRealtimeParams(dataModel, Snapshots.SubscriptionUtils.BuildMarketsParam, Snapshots.FieldSelector.SplitByIdRange, (securities, fields) => new System.Collections.Generic.List<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>() { new KlineRequests.RealFundFlowRequest(securities, fields) });
        }
    }
}
