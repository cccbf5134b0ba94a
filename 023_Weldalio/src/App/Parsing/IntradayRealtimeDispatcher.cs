/*
 * Serves intraday realtime quote requests by splitting each request into one sub-request per field
 * over the same securities. Each sub-request goes to the data center's V3 statistics call, and the
 * replies are gathered into one list. GetRequestModel prepares the sub-requests through
 * QuoteParamsHelper, passing it WrapSecurities and SplitQuoteFields. GetDataAsync then runs the
 * sub-requests one after another, awaiting each before starting the next.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Parsing
{
    internal class IntradayRealtimeDispatcher : IRealtimeRequestDispatcher, IDataDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        /// <summary>
        /// SplitQuoteFields puts these four fields into QuoteFieldLists.QuoteFields and every other
        /// field into OtherQuoteFields.
        /// </summary>
        static readonly List<QuoteField> SpecialTypeFields = new List<QuoteField>()
        {
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME,
        };

        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// Created together with the dispatcher, unlike the market-session dispatchers, which
        /// resolve their parser lazily.
        /// </summary>
        public IRealtimeParser ParserOperation { get; } = new DataV3RealtimeParser();

        public System.Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public string Name { get; set; } = UiStrings.Text05;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var dataResponseMessageList = new List<IResponseMessage>();

            // The whole loop shares one ResponseMessage, so every entry in the returned list is
            // this same object, holding the results of all requests.
            var responseMessage = new Weldalio.Api.Quotes.Protocols.Api.ResponseMessage();

            foreach (var dataModel in dataModelList)
            {
                //针对具体的请求，调用数据获取接口
                var dataResults = await (dataCenter as DataCenter).RequestStatscalcRealtimeV3(((ISecuritiesHolder)dataModel).Securities, ((IFieldsHolder)dataModel).Fields, StringTable.Text64(), null);

                responseMessage.AddResponses(dataResults);
                dataResponseMessageList.Add(responseMessage);
            }

            return dataResponseMessageList;
        }

        /// <summary>
        /// Input order and duplicates are kept; for example, [RiseLimitType, X, SCZTTIME] gives
        /// QuoteFields [RiseLimitType, SCZTTIME] and OtherQuoteFields [X].
        /// </summary>
        public static QuoteFieldLists SplitQuoteFields(IEnumerable<QuoteField> fields)
        {
            var quoteFieldLists = new QuoteFieldLists();
            foreach (var field in fields)
            {
                if (SpecialTypeFields.Contains(field))
                {
                    quoteFieldLists.QuoteFields.Add(field);
                }
                else
                {
                    quoteFieldLists.OtherQuoteFields.Add(field);
                }
            }

            return quoteFieldLists;
        }

        /// <summary>
        /// Copies the given securities into a new SecurityLists wrapper.
        /// </summary>
        internal static SecurityLists WrapSecurities(IEnumerable<Security> securities)
        {
            var securityLists = new SecurityLists();
            securityLists.Securities.AddRange(securities);
            return securityLists;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // The lambda makes one request per field, and all of them share the same securities
            // collection; three fields give three single-field requests, and no fields give an
            // empty list.
            return QuoteParamsHelper.GetRealtimeParams(dataModel, WrapSecurities, SplitQuoteFields, ((securities, fields) =>
            {
                var dataModelList = new List<IRealtimeQuoteParameters>();
                foreach (var field in fields)
                {
                    dataModelList.Add(new RealtimeQuoteParameters()
                    {
                        Securities = securities,
                        Fields = new List<QuoteField>() {field}
                    });
                }

                return dataModelList;
            }));
        }
    }
}
