/*
 * Answers realtime quote requests from the local DataPool cache first and falls back to a V2
 * realtime request on the data center. GetRequestModel hands the parameters to
 * QuoteParamsHelper.GetRealtimeParams, with DivideSecurities and DivideFields as splitting
 * callbacks and a factory that builds RealtimeQuoteParameters from each security and field group.
 * GetDataAsync then walks each resulting parameter set. It fills a RealtimeQuoteResponse with
 * securities whose cached values are all good, and awaits RequestRealtimeV2 when any security
 * misses. The static field list used by DivideFields decides which quote fields fall into the
 * first group.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Gms.Wrapper;
using Weldalio.Infrastructure.HttpClients;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using App.Dispatchers;
using Api.Quotes.OrdersLevel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.MarketData.Models;

namespace App.Parsing
{
    class RealtimeQuoteDispatcher : IRealtimeRequestDispatcher
    {
        #region property

        public bool IsEnable { get; set; }

        /// <summary>
        /// The parser is created once per dispatcher and cannot be replaced.
        /// </summary>
        public IRealtimeParser ParserOperation { get; } = new RealtimeResponseParser();

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        #endregion property

        #region member function

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            IList<IResponseMessage> result = new List<IResponseMessage>();

            foreach (var requestModel in dataModelList)
            {
                var response = new ResponseMessage();
                var realtimeData = new RealtimeQuoteResponse();

                // Fields are materialized once, so every DataPool lookup in this set uses the same
                // list in the same order.
                var orderedFields = requestModel.Fields.ToList();

                List<Security> unHitItems = new List<Security>();
                foreach (var item in requestModel.Securities)
                {
                    var fieldvalues = DataPool.GetFieldObjects(item, orderedFields);
                    // A security counts as a hit only when the pool returns a non-null, non-empty
                    // set in which no value is bad; with fields security_name and prev_close, one
                    // bad prev_close sends the whole security to unHitItems.
                    if (fieldvalues != null && fieldvalues.Any() && fieldvalues.All(it => !it.Value.IsBad()))
                    {
                        realtimeData.GetQuotes()[item] = fieldvalues as IDictionary<QuoteField, object>;
                    }
                    else
                    {
                        unHitItems.Add(item);
                    }
                }

                // The cached block is added only when at least one security hit, so a complete
                // miss leaves only the fetched responses in the message.
                if (realtimeData.GetQuotes().Any())
                {
                    response.Body.DataResponses.Add(realtimeData);
                }

                if (unHitItems.Any())
                {
                    // dataCenter must be a DataCenter instance, otherwise the as-cast yields null
                    // and this call throws. The V2 request asks for every security and field of
                    // the set, the hits included, and its responses are appended to the same
                    // message.
                    var responses = await (dataCenter as DataCenter).RequestRealtimeV2(
                        requestModel.Securities,
                        requestModel.Fields
                        );
                    response.AddResponses(responses);
                }

                // Exactly one message is produced per parameter set, in input order.
                result.Add(response);
            }

            return result;
        }

        #endregion member function
        #region static function

        /// <summary>
        /// Fields in IntradayRealtimeV2FieldsDividor go to QuoteFields, all others to
        /// OtherQuoteFields, in input order and with duplicates kept; for example prev_close plus
        /// one unlisted field gives one entry in each list.
        /// </summary>
        public static QuoteFieldLists DivideFields(IEnumerable<QuoteField> query)
        {
            var l = new QuoteFieldLists();

            query.ToList().ForEach(it => {
                if (IntradayRealtimeV2FieldsDividor.Contains(it))
                {
                    l.QuoteFields.Add(it);
                } else
                {
                    l.OtherQuoteFields.Add(it);
                }
            });

            return l;
        }

        /// <summary>
        /// No split happens here: every security goes into the single Securities list.
        /// </summary>
        internal static SecurityLists DivideSecurities(IEnumerable<Security> query)
        {
            var l = new SecurityLists();

            l.Securities.AddRange(query);
            return l;
        }


        #endregion static function

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // The factory ignores nothing it is given: each call wraps the security group and
            // field group it receives in one new RealtimeQuoteParameters.
            var fieldresult = QuoteParamsHelper.GetRealtimeParams(dataModel, DivideSecurities, DivideFields,
               (s, fs) => new List<IRealtimeQuoteParameters>() { new RealtimeQuoteParameters() { Securities = s, Fields = fs } });

            return fieldresult;
        }

        #region constructor

        /// <summary>
        /// The dispatcher starts enabled, with the intraday realtime owner identifier and its own
        /// UI name.
        /// </summary>
        public RealtimeQuoteDispatcher()
        {
            this.IsEnable = true;
            this.OwenerUId = ApiGuids.IntradayRealtime;
            this.Name = UiStrings.Text06;
        }

        #endregion constructor
        /// <summary>
        /// Shared by all instances; these four fields make up the QuoteFields group in
        /// DivideFields.
        /// </summary>
        private static List<QuoteField> IntradayRealtimeV2FieldsDividor = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.prev_close
        };
    }

}
