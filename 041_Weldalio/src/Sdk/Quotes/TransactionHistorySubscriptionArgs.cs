using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Subscribes the trades of a security as they happen; each push is a
    /// TransactionHistoryPushData with the new trades.
    /// </summary>
    public class TransactionHistorySubscriptionArgs : SubscriptionArgs
    {
        private readonly string _info;

        public TransactionHistorySubscriptionArgs(string info, Security security, IEnumerable<Field> fields)
        {
            _info = info;
            this.security = security;
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public Security security { get; }

        public List<Field> fields { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || fields.Count == 0; }
        }

        public override string subscrib_info
        {
            get { return _info; }
        }

        internal override Subscription MakeSubscription()
        {
            return new TransactionHistorySubscription(this);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new TransactionHistorySubscriptor(this, impl);
        }
    }

    /// <summary>
    /// The handle of a trade subscription; its pushes carry TransactionHistoryPushData.
    /// </summary>
    public class TransactionHistorySubscriptor : Subscriptor
    {
        internal TransactionHistorySubscriptor(SubscriptionArgs args, Subscription impl)
            : base(args, impl)
        {
        }
    }

    /// <summary>
    /// The trades of one push, oldest first: each the trade's time and the values of the fields
    /// subscribed.
    /// </summary>
    public class TransactionHistoryPushData : PushData
    {
        public TransactionHistoryPushData(Weldalio.Core.TradeHistoryReplyData push)
        {
            data = push.data.Select(it => Tuple.Create(it.date_time, it.values)).ToList();
        }

        public List<Tuple<DateTime, Dictionary<Field, FieldValue>>> data { get; }
    }

    /// <summary>
    /// The trade push job of a TransactionHistorySubscriptionArgs on the running DataCenter. Only
    /// quote fields go to the server.
    /// </summary>
    internal class TransactionHistorySubscription : Subscription
    {
        private readonly TransactionHistorySubscriptionArgs _args;
        private readonly object _lock = new object();
        private DataPushJob _job;
        private bool _cancelled;

        public TransactionHistorySubscription(TransactionHistorySubscriptionArgs args)
        {
            _args = args;
        }

        protected override void OnSubscribe()
        {
            lock (_lock)
            {
                if (_cancelled) return;
                _job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(_args.security, _args.fields.OfType<QuoteField>().ToList());
                _job.Pushed += (_, data_response) => PushHandler?.Invoke(new TransactionHistoryPushData(new Weldalio.Core.TradeHistoryReplyData(data_response as DataResponseV2)));
            }
        }

        public override void Cancel()
        {
            lock (_lock)
            {
                _cancelled = true;
                PushHandler = null;
                _job?.Stop();
                _job = null;
            }
        }
    }
}
