/*
 * Answers realtime quote requests from the local DataPool cache first and falls back to a V1
 * realtime request on the data center. GetRequestModel first asks
 * DataCenter.IsHqSupportV1Dispather whether the securities are supported. If they are, it splits
 * them with DivideSecurities and DivideFields through QuoteParamsHelper.GetRealtimeParams; if not,
 * it returns the untouched model as unrequested. GetDataAsync walks each parameter set, fills a
 * RealtimeQuoteResponse with securities whose cached values are all good, and awaits
 * RequestRealtimeV1 when any security misses. The static field list used by DivideFields decides
 * which fields fall into the first group.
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
    class RealtimeQuoteV1Dispatcher : IRealtimeRequestDispatcher
    {
        #region property

        public bool IsEnable { get; set; }

        /// <summary>
        /// Unlike the V2 dispatcher, this one uses a RealtimeDelegatingParser, created once per
        /// instance and not replaceable.
        /// </summary>
        public IRealtimeParser ParserOperation { get; } = new RealtimeDelegatingParser();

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
                    // A security is a hit only when the pool returns a non-null, non-empty set
                    // with no bad value; a single bad field moves the whole security to
                    // unHitItems.
                    if (fieldvalues != null && fieldvalues.Any() && fieldvalues.All(it => !it.Value.IsBad()))
                    {
                        realtimeData.GetQuotes()[item] = fieldvalues as IDictionary<QuoteField, object>;
                    }
                    else
                    {
                        unHitItems.Add(item);
                    }
                }

                // Cached quotes are added only when at least one security hit, so a complete miss
                // leaves only the fetched responses.
                if (realtimeData.GetQuotes().Any())
                {
                    response.Body.DataResponses.Add(realtimeData);
                }

                if (unHitItems.Any())
                {
                    // dataCenter must be a DataCenter instance, otherwise the as-cast yields null
                    // and this call throws. Every security and field of the set is requested, the
                    // hits included. A fresh Guid is generated on each call, and the begin time is
                    // read from TimeRangeSliceUtils.SliceDateTime at the moment of the request.
                    var responses = await (dataCenter as DataCenter).RequestRealtimeV1(
                        requestModel.Securities,
                        requestModel.Fields,
                        Guid.NewGuid(),
                        begintime: Weldalio.MarketData.Utils.TimeRangeSliceUtils.SliceDateTime.Value
                        );
                    response.AddResponses(responses);
                }

                // One message is produced per parameter set, in input order.
                result.Add(response);
            }

            return result;
        }

        #endregion member function
        #region static function

        /// <summary>
        /// Fields in IntradayRealtimeV2FieldsDividor go to QuoteFields and all others to
        /// OtherQuoteFields, in input order and with duplicates kept.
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
            // When the securities are not supported, the whole model goes to UnRequstModels
            // unchanged, so this dispatcher produces no request model for it and GetDataAsync will
            // not see it.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                var fieldresult = QuoteParamsHelper.GetRealtimeParams(dataModel, DivideSecurities, DivideFields,
                   (s, fs) => new List<IRealtimeQuoteParameters>() { new RealtimeQuoteParameters() { Securities = s, Fields = fs } });

                return fieldresult;
            } else
            {
                var result = new ParamsTable<IRealtimeQuoteParameters>();
                result.UnRequstModels.Add(dataModel);
                return result;
            }
      
        }

        #region constructor

        /// <summary>
        /// The dispatcher starts enabled and shares the intraday realtime owner identifier with the
        /// V2 dispatcher, but carries a different UI name.
        /// </summary>
        public RealtimeQuoteV1Dispatcher()
        {
            this.IsEnable = true;
            this.OwenerUId = ApiGuids.IntradayRealtime;
            this.Name = UiStrings.Text07;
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
