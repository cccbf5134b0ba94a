/*
 * Exposes the level-2 order request as a rate-limited DataCenter extension and holds the custom
 * dispatchers for this API. The request reads the API's protocol list. For each protocol whose
 * service is online, it gets a dispatcher, splits the parameter into child requests, and fetches
 * them. The dispatcher's parser then folds every response into a single reply object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using App.Dispatchers;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using IDataDispatcher = Weldalio.Core.Interfaces.Dispatcher.IDataDispatcher;

namespace Weldalio.Api.Quotes
{
    public static class OrderLevelExtention
    {
        /// <summary>
        /// A single static limiter, so calls made through every DataCenter share the same budget.
        /// </summary>
        private static readonly SlidingWindowLimiter fetchL2OrderLimit = new SlidingWindowLimiter(StringTable.Text12(), 30, 30);
        /// <summary>
        /// GetDispatchers returns this same list instance, so a caller's changes to it affect this
        /// class too.
        /// </summary>
        private static readonly List<IDataDispatcher> customDataDispatchers = new List<IDataDispatcher> { new OrderLevel2Dispatcher(), new global::App.Dispatchers.OrderQuoteDispatcher() };

        internal static List<IDataDispatcher> GetDispatchers() => customDataDispatchers;

        /// <summary>
        ///     实时
        /// </summary>
        public static async Task<IOrderReplyData> RequestL2OrderDataAsync(this DataCenter dataCenter, IOrderQuoteParameter requestData) =>
            await fetchL2OrderLimit.CallAsync(() => dataCenter.RequestApiDataAsync(ApiGuids.L2RequestOrder, requestData));

        private static async Task<IOrderReplyData> RequestApiDataAsync(this DataCenter dataCenter, Guid serviceApiId, IOrderQuoteParameter parameter)
        {
            var apiInfo = DataCenterService.Current.GetApiInfo(serviceApiId);
            var initRequestData = new List<IOrderQuoteParameter>
            {
                parameter
            };
            // Stays null until a dispatcher with a parser is found; the first such parser creates
            // the reply, and later protocols add to that same object through the ref parameter.
            IOrderReplyData? replyData = null;
            foreach (var currentBorderField in apiInfo.ProtocolList)
                if (DataCenterService.IsServiceOnline(dataCenter, currentBorderField.Service, currentBorderField.Tag))
                {
                    var dispatcher = DataCenterService.Current.GetDispatcher<IOrderRequestDispatcher>(serviceApiId, currentBorderField.Convertor);
                    if (dispatcher == null)
                    {
                        // A missing dispatcher is logged and that protocol is skipped, so the
                        // remaining protocols are still tried.
                        Logger.Error(StringTable.GetString726() + currentBorderField.Service + StringTable.GetString725() + currentBorderField.Tag, true);
                    }
                    else
                    {
                        replyData ??= dispatcher.ParserOperation?.CreateReplyData();
                        foreach (var childRequestData in ((IDivideParamters<IOrderQuoteParameter>)dispatcher).GetRequestParameters(initRequestData))
                        {
                            // Child requests are awaited one after another, so responses are
                            // parsed in the order the parameter was split.
                            var data = await dispatcher.GetDataAsync(dataCenter, childRequestData);
                            data.ForEach(it => dispatcher.ParserOperation.Parse(childRequestData, it, ref replyData));
                        }
                    }
                }

            // Null is returned when no online protocol produced a dispatcher with a parser.
            return replyData!;
        }

        private static void ValidParameter(ITickQuoteParameter? requestData, [CallerMemberName] string callerName = "")
        {
            // Needs at least one security and one field; the caller's member name starts the
            // exception message.
            if (requestData is not { Securities: { Count: > 0 }, Fields: { Count: > 0 } })
            {
                throw new ArgumentException(callerName + StringTable.Text11());
            }
        }
    }
}
