/*
 * Serves a fixed set of four realtime statistics fields by requesting them one field at a time
 * through the data center's V3 statistics call. GetRequestModel hands ProtocolCommon the security
 * and field rules defined here, plus a factory that splits the request into one parameter set per
 * field. GetDataAsync then sends each set and wraps its replies in a separate ResponseMessage.
 * Replies are read by a fixed statistics operation created together with the dispatcher, rather
 * than resolved from the data center service. SurportedFields is built once by the static
 * constructor and only read afterwards.
 */
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime
{
    internal partial class RealtimeStatscalcDispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.StatsCalc;

        public IRealtimeParser ParserOperation => _operation;

        /// <summary>
        /// Reads the V3 statistics replies into the realtime reply.
        /// </summary>
        private readonly IRealtimeParser _operation = new Hq.RealtimeStatsCalcOperation();

        /// <summary>
        /// These are the fields this dispatcher answers. The list is filled once by the static
        /// constructor and read by GetRequestFields to decide which requested fields are supported.
        /// </summary>
        private static readonly List<QuoteField> SurportedFields;

        static RealtimeStatscalcDispatcher()
        {
            SurportedFields = new List<QuoteField>()
            {
               QuoteFields.RiseLimitState ,
               QuoteFields.RiseLimitType,
               QuoteFields.SCZTTIME,
               QuoteFields.ZZZTTIME
            };
        }

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();

            // Each parameter set is sent on its own and produces exactly one ResponseMessage, so
            // the result has one entry per input item, in input order.
            foreach (var item in dataModelList)
            {
                var message = new ResponseMessage();
                // dataCenter must be a DataCenter instance: for any other type the as cast yields
                // null, and this call then throws.
                var responses = await (dataCenter as DataCenter).RequestStatscalcRealtimeV3(item.Securities, item.Fields);
                message.AddResponses(responses);
                result.Add(message);
            }
            
            return result;
        }
        /// <summary>
        /// Sorts every requested field into supported or unsupported by membership in
        /// SurportedFields, keeping order and duplicates. For example, RiseLimitType requested
        /// twice lands in SupportedFields twice. An empty sequence gives two empty lists.
        /// </summary>
        public static QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
        {
            var param = new QuoteFieldsParam();

            foreach (var field in fields)
            {
                if (SurportedFields.Contains(field))
                {
                    param.SupportedFields.Add(field);
                }
                else
                {
                    param.UnSupportedFields.Add(field);
                }
            }
            return param;
        }

        /// <summary>
        /// No filtering is applied here: every given security is placed in SupportedSecurities, and
        /// none are marked unsupported.
        /// </summary>
        internal static SecuritiesParam GetRequestSecurities(IEnumerable<Security> securities)
        {
            var securitiesParams = new SecuritiesParam();
            securitiesParams.SupportedSecurities.AddRange(securities);
            return securitiesParams;

        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                GetRequestSecurities,
                GetRequestFields, (securrities, fields) =>
                {
                    var list = new List<IRealtimeQuoteParameters>();

                    // Builds one parameter set per field, all sharing the same securities
                    // collection. For example, two fields over three securities give two sets,
                    // each holding the three securities and a single field. No fields gives an
                    // empty list, so nothing is requested.
                    foreach (var field in fields)
                    {
                        list.Add(new RealtimeQuoteParameters()
                        {
                            Securities = securrities,
                            Fields = new List<QuoteField> { field },
                        });
                    }

                    return list;
                }
                );
        }
    }
}
