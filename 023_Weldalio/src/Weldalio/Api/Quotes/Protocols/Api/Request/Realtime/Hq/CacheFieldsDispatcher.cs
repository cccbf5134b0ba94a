/*
 * Answers realtime quote requests from locally cached field values where it can and falls back to
 * a V2 realtime request otherwise. For each parameter object, GetDataAsync looks up every
 * security's requested fields in DataPool and gathers the complete, valid ones into a
 * QuoteCacheResponse. When at least one security misses, it issues a network request and puts both
 * kinds of reply into one message. GetRequestModel prepares those parameter objects by splitting
 * fields against the small static SupportedFields list and handing every security, marked as
 * supported, to ProtocolCommon.CreateRealtimeRequestParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq
{
    partial class CacheFieldsDispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.CacheFields;

        public IRealtimeParser ParserOperation => _operation;

        /// <summary>
        /// Merges the cached values and hands any other reply to the V2 realtime parser.
        /// </summary>
        private readonly IRealtimeParser _operation = new CacheParserOperation();

        /// <summary>
        /// Holds the only fields GetRequestFields treats as supported; the static constructor fills
        /// it once, before any static member is used.
        /// </summary>
        private static readonly List<QuoteField> SupportedFields;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();

            foreach (var item in dataModelList)
            {
                // The parameter object must also implement ISecuritiesHolder, otherwise this cast
                // throws InvalidCastException.
                var requestModel = (ISecuritiesHolder)item;
                var message = new ResponseMessage();
                QuoteCacheResponse cacheResponse = new QuoteCacheResponse();
                // Materialized once so the same field list is reused for every security lookup
                // below.
                var fields = item.Fields.ToList();
                List<Security> unCacheSecurities = new List<Security>();
                foreach (var sec in requestModel.Securities)
                {
                    var values = DataPool.GetFieldObjects<QuoteField>(sec, fields);

                    // A security counts as cached only if the pool returned at least one value and
                    // none is bad. For example, with securities A and B where B's prev_close is
                    // bad, A goes into CacheData and B into the miss list.
                    if (values != null && values.Any() && values.All(it => !it.Value.IsBad()))
                    {
                        cacheResponse.CacheData[sec] = values;
                    }
                    else
                    {
                        unCacheSecurities.Add(sec);
                    }
                }

                // The cache response is added only when it is non-empty, so the message for an
                // item where every security missed carries network replies alone.
                if (cacheResponse.CacheData.Any())
                {
                    message.Body.DataResponses.Add(cacheResponse);
                }
                
                if (unCacheSecurities.Any())
                {
                    // The network request is made once per item, not once per missed security, and
                    // its responses join the cached data in the same message.
                    var responses = await (dataCenter as DataCenter).RequestRealtimeV2(requestModel.Securities, item.Fields);

                    message.AddResponses(responses);
                }
                // One message is added per parameter object even when it has no securities, in
                // which case it carries no responses.
                result.Add(message);
            }

            return result;
        }

        public static QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
        {
            var paramsV4 = new QuoteFieldsParam();
            // Each field lands in exactly one of the two lists, keeping input order. For example,
            // prev_close goes to SupportedFields and any field outside the static list goes to
            // UnSupportedFields.
            foreach (QuoteField field in fields)
            {
                if (SupportedFields.Contains(field))
                {
                    paramsV4.SupportedFields.Add(field);
                }
                else
                {
                    paramsV4.UnSupportedFields.Add(field);
                }
            }

            return paramsV4;
        }

        internal static SecuritiesParam GetRequestSecurities(IEnumerable<Security> securities)
        {
            var result = new SecuritiesParam();
            // Securities are not filtered; every one is marked supported.
            result.SupportedSecurities.AddRange(securities);
            return result;
        }
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                GetRequestSecurities, GetRequestFields, (securities, fields) =>
                {
                        // The factory builds one parameter object for each securities and fields
                        // pair it is handed.
                        return new List<IRealtimeQuoteParameters>
                        {
                            new RealtimeQuoteParameters
                            {
                                Securities = securities,
                                Fields = fields
                            }
                        };
                });
        }

       /// <summary>
       /// Running in the static constructor guarantees the list is ready before GetRequestFields
       /// first reads it.
       /// </summary>
       static CacheFieldsDispatcher()=> SupportedFields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.prev_close,   
        };
    }

}
