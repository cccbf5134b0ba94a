/*
 * Serves realtime quote requests through the data accessor's specific-data query rather than a V4
 * data center request. GetRequestModel splits a request's fields into DataApiField items and the
 * rest, puts the securities in one list, and lets QuoteParamsHelper.GetRealtimeParams turn them
 * into RealtimeQuoteParameters sets. GetDataAsync merges the securities and field index ids of
 * every set it is given into a single query, sends it with a source-id header, and returns one
 * response message wrapping the result. Its dataCenter argument is not used, because the accessor
 * comes from DataCenterService.Current.
 */
using System.Linq;

namespace App.Dispatchers
{
    internal class RealtimeDataApiDispatcher : Weldalio.Core.Interfaces.Dispatcher.IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public string Name { get; set; } = App.Parsing.UiStrings.Text16;


        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        /// <summary>
        /// Created once per dispatcher instance when it is constructed, not looked up lazily.
        /// </summary>
        public Weldalio.Core.Interfaces.Parser.IRealtimeParser ParserOperation { get; } = new Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq.RealtimeDataApiOperation();

        /// <summary>
        /// Read from DataCenterService.Current on every access, so it follows whatever service is
        /// current at call time.
        /// </summary>
        internal Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor DataAccessor => Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.DataAccessor;


        /// <summary>
        /// Turns one field index id into a SpecificIndexes selector; GetDataAsync calls it once per
        /// gathered id.
        /// </summary>
        private Weldalio.Core.Interfaces.DataAccess.Business.SpecificIndexes GetSpecificIndexes(string indexId)
        {
            
            return this.DataAccessor.ParameterFactory.Builders.CreateSpecificIndexes().Build(indexId);
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<Weldalio.Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, System.Collections.Generic.IList<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> dataModelList)
        {



            var responses = new System.Collections.Generic.List<Weldalio.Core.Interfaces.Dto.IResponseMessage>();
           var securities = new System.Collections.Generic.List<Weldalio.Core.Security>();
            var ids = new System.Collections.Generic.List<string>();
          
            // Flattens all parameter sets into one security list and one id list, keeping
            // duplicates, so a security listed in two sets is sent twice.
            foreach (var mode in dataModelList)
            {
                securities.AddRange(mode.Securities);
                // Every field must be a DataApiField: for any other type `as` yields null and
                // reading IndexId throws NullReferenceException.
                ids.AddRange(mode.Fields.Select(c => (c as Weldalio.Core.DataApiField).IndexId));
            }
            // Only one response message is returned however many parameter sets were passed. It
            // goes into the list before it is filled, and the same object is filled later.
            var responseCtx = new Weldalio.Api.Quotes.Protocols.Api.ResponseMessage();
            responses.Add(responseCtx);
            // The only header carries the current service's SourceId under a key taken from the
            // string table.
            var gatewayHeaders = new System.Collections.Generic.Dictionary<string, string>() { { App.Text.StringTable.GetString745(), Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.SourceId } };
            // The code selector holds every gathered security.
            var request = (Weldalio.Core.Interfaces.DataAccess.Business.SpecificCodeSelectors)this.DataAccessor.ParameterFactory.Builders.CreateSpecificCodeSelectors()
                .IncludeCodes(securities).Build();
            var Indexes = ids.Select(GetSpecificIndexes).ToList();
            // No paging, sort or filter is applied; each null is cast so that it has a type.
            var requestParams = this.DataAccessor.ParameterFactory.TelsatixBuilders.CreateSpecificParameters(request, Indexes, (Weldalio.Core.Interfaces.DataAccess.Business.SpecificPageInfo)null, (System.Collections.Generic.List<Weldalio.Core.Interfaces.DataAccess.Business.SpecificSort>)null, (Weldalio.Core.Interfaces.DataAccess.Business.SpecificFilters)null);
            // If the query result is null, the ?.Value below leaves DataApiResponse null instead
            // of throwing.
            var responses1 = await this.DataAccessor.QueryTelsatixSpecificDataAsync(requestParams, (string)null, gatewayHeaders);
            responseCtx.AddResponses(new System.Collections.Generic.List<Weldalio.Core.Interfaces.Response.IResponse>()
                {new Weldalio.Api.Quotes.Protocols.Api.DataApiResponseMessage(){DataApiResponse = responses1?.Value } });
            return responses;
        }

        /// <summary>
        /// Keeps input order within each list. For example, fields [A (DataApiField), B, C
        /// (DataApiField)] give QuoteFields [A, C] and OtherQuoteFields [B].
        /// </summary>
        public static QuoteFieldLists SplitQuoteFields(System.Collections.Generic.IEnumerable<Weldalio.Core.QuoteField> quoteFields)
        {
            var ret = new QuoteFieldLists();
            foreach (var item in quoteFields)
            {
                if(item is Weldalio.Core.DataApiField)
                {
                    ret.QuoteFields.Add(item);
                    continue;
                }
                ret.OtherQuoteFields.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Puts all securities into one list as given, with no grouping.
        /// </summary>
        internal static SecurityLists CreateSecurityLists(System.Collections.Generic.IEnumerable<Weldalio.Core.Security> securities)
        {
            var ret = new SecurityLists();
            ret.Securities.AddRange(securities);

            return ret;
        }

        public Weldalio.Core.Interfaces.Interface.Param.IParamsTable<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> GetRequestModel(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters dataModel)
        {

            // Each securities and fields pair that the helper produces becomes one
            // RealtimeQuoteParameters in a one-item list.
            return Api.Quotes.OrdersLevel.QuoteParamsHelper.GetRealtimeParams(dataModel, CreateSecurityLists, SplitQuoteFields, (securities, fields) => new System.Collections.Generic.List<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>() {new RealtimeQuoteParameters(){ Securities = securities, Fields = fields } });
        }
    }
}
