/*
 * Post-market trend subscription descriptor with a fixed service type of 10 and a server tag that
 * starts from a string-table default. Each read rebuilds the shared key from KeyFive,
 * StringTable.Text44() and the post-market trade class, so the key uses KeyFive's value at the
 * time of that read.
 */
using App.Parsing;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace PackLayouts
{
    class TrendPostMarketSubscription : ITrendQuotePamameters, ISubscribeV4, ITradeClassHolder
    {
        private string _serverTag = StringTable.Text162();

        public IReadOnlyCollection<Weldalio.Core.Security> Securities
        {
            get; set;
        }
        public IReadOnlyCollection<Weldalio.Core.QuoteField> Fields
        {
            get; set;
        }
        public string SharedKey
        {
            get { return ResponseLookupKeys.KeyFive + StringTable.Text44() + TradeClass; }
        }

        public string TradeClass
        {
            get { return TradeClassDefinition.PostMarket; }
        }

        public string ServerTag
        {
            get { return _serverTag; }
            set { _serverTag = value; }
        }
        public int ServiceType
        {
            get { return 10; }
        }

        public Weldalio.Core.Interfaces.Model.IBaseTimeRange TimeRange { get; set; }

        public Weldalio.Api.Quotes.Protocols.Api.Subscribe.ISubscribeOperation SubscribeOperation
        {
            get
            {
                // Each read creates a new LevelTwoSubscribeOperation, so no operation instance is
                // shared between callers or between reads.
                return new LevelTwoSubscribeOperation();
            }
        }
    }
}
