/*
 * Holds the parameters of an order-quote subscription: securities, requested fields, time range,
 * order type and a super-trade value. It also holds the shared key used to match pushed data.
 * Every member is a get/set pair except SubscribeOperation, which is read-only. The shared key
 * defaults to KeyThree followed by StringTable.Text44() and L2ClassDefinition.L2TickOrder. That
 * KeyThree prefix is the one the tick operations' IsFilter checks for.
 */
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dispatching
{
    internal class OrderQuoteSubscription : IOrderQuoteParameter, ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder, IOrderTypeHolder, ISubscribe
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IReadOnlyCollection<Weldalio.Core.Security> _securities;

        /// <summary>
        /// Replaces any previous collection with a new one-element list rather than adding to it,
        /// so calling it twice leaves only the second security.
        /// </summary>
        public void SetSecurity(Weldalio.Core.Security l)
        {
            _securities = new List<Weldalio.Core.Security> { l };
        }

        public IReadOnlyCollection<Weldalio.Core.Security> Securities { get => _securities; set => _securities = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IReadOnlyCollection<QuoteField> _fields;

        public IReadOnlyCollection<QuoteField> Fields { get => _fields; set => _fields = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IBaseTimeRange _timeRange;

        public IBaseTimeRange TimeRange { get => _timeRange; set => _timeRange = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string key = ResponseLookupKeys.KeyThree + StringTable.Text44() + L2ClassDefinition.L2TickOrder;

        public string SharedKey { get => key; set => key = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ISubscribeOperation subscribeOperation;

        public ISubscribeOperation SubscribeOperation => subscribeOperation;
        /// <summary>
        /// Stays OrderType.NoTypeOrder until a caller sets another type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        OrderType orderType = OrderType.NoTypeOrder;

        /// <summary>
        /// 要求的哪种类型的逐笔订单
        /// </summary>
        public OrderType OrderType { get => orderType; set => orderType = value; }
        /// <summary>
        /// Held as an int, so it is 0 until set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _supertrade;

        /// <summary>
        /// 是否要求超大单
        /// </summary>
        public int SuperTrade { get => _supertrade; set => _supertrade = value; }
    }
}
