/*
 * Provides an async DataCenter extension that fetches tick detail for one parameter. The parameter
 * is validated, and the fetch then runs through a shared sliding-window limiter. The fetch walks
 * the protocol nodes registered for the API guid, skipping offline services and nodes with no tick
 * request dispatcher. For each remaining node, the dispatcher splits the parameter into request
 * parameters, each request is awaited in turn, and every returned response goes to the
 * dispatcher's parser, which writes into one shared reply variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;

namespace Weldalio.Api.Quotes
{
    /// <summary>
    /// TickDetailExtention
    /// </summary>
    public static class TickDetailExtention
    {
        /// <summary>
        /// 分笔源的并发限制
        /// </summary>
        private static readonly SlidingWindowLimiter _limiter = new SlidingWindowLimiter(nameof(TickDetailExtention), 30, 30);

        /// <summary>
        /// The tick dispatcher is registered once, before any member of this class is first used
        /// (the V1 trade dispatcher is not: the built DataCenter has no V1 sessions).
        /// </summary>
        static TickDetailExtention()
        {
            //注册L2分笔任务拆单 实现
            IDataDispatcher itickdispatcher2 = new TickTransactionDispatcher();
            // GetDispatchers hands out this same mutable list, so changes made by callers are
            // visible to every other user.
            _dispatchers = new List<IDataDispatcher> { itickdispatcher2, new global::App.Dispatchers.TickTradeDispatcher() };
        }

        /// <summary>The dispatchers.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> _dispatchers;

        /// <summary>Gets the dispatchers.</summary>
        internal static List<IDataDispatcher> GetDispatchers() => _dispatchers;

        /// <summary>
        ///     Get Tick Detail
        /// </summary>
        /// <param name="dataCenter">Specify data center</param>
        /// <param name="protocolGuid">data center protocol</param>
        /// <param name="parameter">base tick quote parameter</param>
        /// <returns>ITickMarketReplyData</returns>
        private static async Task<ITickMarketReplyData> GetTickDetailManyAsync(this DataCenter dataCenter,
            Guid protocolGuid,
            ITickQuoteParameter parameter)
        {
            // Stays default unless some parser assigns it, e.g. when no node is online or no
            // dispatcher is found.
            ITickMarketReplyData result = default;
            var apiinfo = DataCenterService.Current.GetApiInfo(protocolGuid);
            // The dispatcher API takes a list, so the single parameter is wrapped in one.
            var craeteSubscriptionList = new List<ITickQuoteParameter>() { parameter };
            foreach (var node in apiinfo.ProtocolList)
            {
                // Nodes whose service is offline in this data center are skipped silently.
                if (DataCenterService.IsServiceOnline(dataCenter, node.Service, node.Tag) == false)
                {
                    continue;
                }

                // The node's Convertor selects which dispatcher registered under the guid handles
                // it.
                var dispatcher = DataCenterService.Current.GetDispatcher<ITickMarketRequestDispatcher>(protocolGuid,
                    node.Convertor);
                if (dispatcher == null)
                {
                    continue;
                }
                //和Level2Detail 保持一致
                var list = dispatcher.GetRequestParameters(craeteSubscriptionList);
                // Requests are issued one at a time; the next starts only after the previous has
                // been awaited and parsed.
                foreach (var quoteParameter in list)
                {
                    var dispatcherMessage = await dispatcher.GetDataAsync(dataCenter, quoteParameter);
                    // All responses go through the same ref result in order, so a parser that
                    // replaces the reply on each call (as TickReplyParser does) leaves only the
                    // last parsed response.
                    dispatcherMessage.ForEach(args =>
                        dispatcher.ParserOperation.Parse(quoteParameter, args, ref result));
                }
            }

            return result;
        }

        /// <summary>
        ///     check param
        /// </summary>
        /// <param name="parameter">praram</param>
        /// <param name="callerName"></param>
        private static void CheckParam(ITickQuoteParameter parameter,
            [CallerMemberName] string callerName = "")
        {
            // A null collection counts as a failure because `?.Any() != true` is true for both
            // null and empty.
            if (parameter == null ||
                parameter.Securities?.Any() != true ||
                parameter.Fields?.Any() != true) throw new ArgumentException(callerName + " 参数错误");
        }

        /// <summary>
        ///     get Tick Detail
        /// </summary>
        /// <param name="dataCenter">Datacenter</param>
        /// <param name="parameter">base ticker querypparameter</param>
        /// <returns>ITickMarketReplyData</returns>
        internal static async Task<ITickMarketReplyData> RequestTickAsync(
            this DataCenter dataCenter,
            ITickQuoteParameter parameter)
        {
            // Passing the class name explicitly overrides CallerMemberName, so the message reads
            // "TickDetailExtention 参数错误".
            CheckParam(parameter, nameof(TickDetailExtention));

            // Wrapped in a local function so the limiter decides when the fetch actually starts.
            Task<ITickMarketReplyData> Function() =>
                dataCenter.GetTickDetailManyAsync(ApiGuids.L2RequestTick, parameter);
            // Invalid parameters have already thrown by this point, so they never take a limiter
            // slot.
            var reuslt = await _limiter.CallAsync(Function);
            return reuslt;
        }
    }
}
