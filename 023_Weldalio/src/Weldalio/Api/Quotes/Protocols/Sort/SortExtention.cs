/*
 * Routes sort-market quote requests through a chain of dispatchers and gathers the parsed replies
 * into one result. SortMarketAsync runs the private CallAsync through a static sliding-window
 * limiter and returns a failed reply when the limiter yields null. CallAsync offers the request to
 * each dispatcher registered for the service key, in turn. Each dispatcher splits what it is given
 * into models it requests and parses itself, and models it leaves for the next dispatcher.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using App.Parsing;
using App.Text;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Sort
{
    public static class SortExtention
    {
        /// <summary>
        /// Only JLR_NEW is remapped, to zxjlr; every other field passes through unchanged.
        /// </summary>
        private static readonly Dictionary<QuoteField, QuoteField> m_FieldMap = new Dictionary<QuoteField, QuoteField>()
        {
            {QuoteFields.JLR_NEW, QuoteFields.zxjlr}
        };

        public static QuoteField MapSortField(QuoteField field)
        {
            if (field == null)
                return field;
            // For example, JLR_NEW returns zxjlr, while a field not in the map returns itself.
            return m_FieldMap.TryGetValue(field, out QuoteField newQuoteField) ? newQuoteField : field;
        }

        /// <summary>
        /// Changes the parameters in place and returns the same instance, so calls can be chained;
        /// null parameters or a null SortField are returned untouched.
        /// </summary>
        public static ISortQuoteParmeters MapSortField(this ISortQuoteParmeters parameters)
        {
            if (parameters?.SortField != null)
            {
                parameters.SortField = MapSortField(parameters.SortField);
            }
            return parameters;
        }

        /// <summary>
        /// Static, so every SortMarketAsync call shares this one limiter.
        /// </summary>
        static SlidingWindowLimiter m_SlidingWindowLimiter = new SlidingWindowLimiter(StringTable.Text107(), 40, 40);
        private static async Task<ISortMarketReplyData> CallAsync(this DataCenter dataCenter, Guid serviceKey, ISortQuoteParmeters param)
        {
            var result = new SortMarketReplyData() { RequestModel = param };

            var dispatcherList = DataCenterService.GetDispatcher<ISortMarketRequestDispatcher>(serviceKey, true);
            // Holds the models still unhandled, starting with the single incoming request.
            var remainRequestParameter = new List<ISortQuoteParmeters>() { param };
            foreach (var dispatcher in dispatcherList)
            {
                var requestParams = dispatcher.GetRequestParam(remainRequestParameter);
                // Cleared so it refills only with the models this dispatcher leaves unrequested.
                remainRequestParameter.Clear();
                foreach (var requestParam in requestParams)
                {
                    if (requestParam.RequstModels.Any())
                    {
                        var responseMessage = await dispatcher.GetDataAsync(dataCenter, requestParam.RequstModels);
                        foreach (var message in responseMessage)
                        {
                            // Every response is parsed into the same result, so later dispatchers
                            // add to data parsed by earlier ones.
                            message.ForEach(response => dispatcher.ParserOperation.Parse(response, result));
                        }
                    }
                    if (requestParam.UnRequstModels.Any())
                    {
                        remainRequestParameter.AddRange(requestParam.UnRequstModels);
                    }
                }
                // Moves to the next dispatcher only while models remain; once nothing is left, the
                // rest are skipped, and models still left after the last dispatcher go
                // unrequested.
                if (remainRequestParameter.Any())
                {
                    continue;
                }
                break;
            }
            return result;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> m_Dispatcher = new List<IDataDispatcher>()
        {
            new SortMarketDispatcher3(),
            new SortMarketDispatcher2(),
            new SortMarketRequestDispatcher(),
            new SortDataDispatcher(),
            new SortMarketDispatcher()
        };

        internal static async Task<ISortMarketReplyData> SortMarketAsync(this DataCenter dataCenter, ISortQuoteParmeters request)
        {
            var result = await m_SlidingWindowLimiter.CallAsync<ISortMarketReplyData>(() => dataCenter.CallAsync(ApiGuids.Sort, request));
            // A null from the limiter becomes a Failed reply, so callers never receive null.
            return result ?? new SortMarketReplyData() { ErrorCode = BussinessResponseCode.Failed };
        }

        internal static List<IDataDispatcher> GetDispatchers()
        {
            // Returns the shared list itself, so any change a caller makes is seen by every later
            // caller.
            return m_Dispatcher;
        }
    }
}
