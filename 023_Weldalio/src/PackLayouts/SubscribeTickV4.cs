/*
 * Tick subscription descriptors for three trade classes. The abstract base takes a subscribe
 * operation and a trade class in its constructor, keeps both for the object's lifetime, and builds
 * the shared key from them once. The three subclasses differ only in the operation type and trade
 * class they pass in. Service type is fixed at 10, and the server tag starts from a string-table
 * default that callers can replace.
 */
using App.Parsing;
using App.Text;
using Dispatching;
using PackLayouts;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace PackLayouts
{
    abstract class TradeClassSubscription : ITickQuoteParameter, ISubscribeV4, ITradeClassHolder
    {
        private ISubscribeOperation _subscribeOperation;
        /// <summary>
        /// 构造函数
        /// </summary>
        protected TradeClassSubscription(ISubscribeOperation subscribeSingleOperation, string tradeClass) : base()
        {
            _tradeClass = tradeClass;
            // The key is built only here, so it keeps the KeyThree value from construction time.
            // It joins KeyThree, then StringTable.Text44(), then the trade class, in that order.
            sharedKey = ResponseLookupKeys.KeyThree + StringTable.Text44() + this._tradeClass;
            _subscribeOperation = subscribeSingleOperation;
        }
        private string _serverTag = StringTable.Text162();
        private string sharedKey;
        private string _tradeClass;

        public IReadOnlyCollection<Weldalio.Core.Security> Securities
        {
            get; set;
        }
        public IReadOnlyCollection<Weldalio.Core.QuoteField> Fields
        {
            get; set;
        }
        public Weldalio.Core.Interfaces.Model.IBaseTimeRange TimeRange { get; set; }

        public string ServerTag
        {
            get { return _serverTag; }
            set { _serverTag = value; }
        }
        public int ServiceType
        {
            get { return 10; }
        }

        public string SharedKey
        {
            get
            {
                return sharedKey;
            }
        }

        public Weldalio.Api.Quotes.Protocols.Api.Subscribe.ISubscribeOperation SubscribeOperation
        {
            get
            {
                // Every read returns the instance passed to the constructor. The trend
                // subscriptions differ: they create a new operation on each read.
                return _subscribeOperation;
            }
        }

        public string TradeClass
        {
            get
            {
                return _tradeClass;
            }
        }
    }
}

namespace RealtimeSubscriptions
{
    class IntradaySubscription : TradeClassSubscription
    {
        public IntradaySubscription() : base(new L2TickSubscribeOperation(), TradeClassDefinition.Intraday)
        {

        }
    }

    class PostMarketSubscription : TradeClassSubscription, ISubscribeV4, ITradeClassHolder
    {
        public PostMarketSubscription() : base(new FilteredSubscribeOperation(), TradeClassDefinition.PostMarket)
        {

        }

    }


    class PreMarketSubscription : TradeClassSubscription, ISubscribeV4, ITradeClassHolder
    {
        public PreMarketSubscription() : base(new FilteredSubscribeOperationAlt(), TradeClassDefinition.PreMarket)
        {

        }

    }
}
