using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for the trades (transaction details) of a security from a start time to an
    /// end time; the reply is a transaction_detail_ReplyData.
    /// </summary>
    public class transaction_detail_RequestArgs : RequestArgs
    {
        public transaction_detail_RequestArgs(Security security, DateTime end_time, DateTime start_time, IEnumerable<Field> fields)
        {
            this.security = security;
            this.end_time = end_time;
            this.start_time = start_time;
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public Security security { get; }

        public DateTime end_time { get; }

        public DateTime start_time { get; }

        public List<Field> fields { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || fields.Count == 0 || end_time < start_time; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new TransactionDetailRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The trades of a transaction_detail_RequestArgs request, oldest first: each row keyed by its trade
    /// time (Unix seconds) with the values of its fields; code is the security the server answered for.
    /// </summary>
    public class transaction_detail_ReplyData : ReplyData
    {
        public transaction_detail_ReplyData(Weldalio.Core.TransactionDetailReplyData reply)
        {
            code = reply.code;
            data = TransactionDetailRows.From(reply);
        }

        public Security code { get; }

        public List<Tuple<int, Dictionary<Field, FieldValue>>> data { get; }
    }

    /// <summary>
    /// Subscribes the trades of a security as they happen, as a TransactionHistorySubscriptionArgs does; each
    /// push is a TraderDetailPushdata with the new trades in the old SDK's rows.
    /// </summary>
    public class TraderDetailSubscriptionArgs : TransactionHistorySubscriptionArgs
    {
        public TraderDetailSubscriptionArgs(string info, Security security, IEnumerable<Field> fields)
            : base(info, security, fields)
        {
        }

        internal override Subscription MakeSubscription()
        {
            return new TraderDetailSubscription(this);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new Subscriptor(this, impl);
        }
    }

    /// <summary>The trades of one push, in the rows of a transaction_detail_ReplyData.</summary>
    public class TraderDetailPushdata : PushData
    {
        public TraderDetailPushdata(Weldalio.Core.TransactionDetailReplyData push)
        {
            code = push.code;
            data = TransactionDetailRows.From(push);
        }

        public Security code { get; }

        public List<Tuple<int, Dictionary<Field, FieldValue>>> data { get; }
    }

    /// <summary>
    /// The old SDK's rows of the core's trades: the key is the trade time in Unix seconds; the quote
    /// fields are named as the old SDK's catalog names them (QuoteField.FromID), the names their readers
    /// look up, and a row that carries no date_time gets its trade time there.
    /// </summary>
    internal static class TransactionDetailRows
    {
        internal static List<Tuple<int, Dictionary<Field, FieldValue>>> From(Weldalio.Core.TransactionDetailReplyData reply)
        {
            var rows = new List<Tuple<int, Dictionary<Field, FieldValue>>>();
            foreach (var item in reply.data ?? new List<TransactionDetailReplyItem>())
            {
                var values = new Dictionary<Field, FieldValue>();
                foreach (var kv in item.field_values)
                {
                    values[QuoteField.FromID(kv.Key.FieldID)] = kv.Value;
                }
                int time = item.field_values[QuoteFields.trade_time].ValueAsInt32();
                if (!values.ContainsKey(QuoteField.date_time))
                {
                    values[QuoteField.date_time] = new FieldValue(time);
                }
                rows.Add(Tuple.Create(time, values));
            }
            return rows;
        }
    }

    /// <summary>
    /// The transaction-detail request of a transaction_detail_RequestArgs through the running DataCenter.
    /// Only quote fields go to the server; a request that throws is the failure.
    /// </summary>
    internal class TransactionDetailRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly transaction_detail_RequestArgs _args;

        public TransactionDetailRequest(transaction_detail_RequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestTransactionDetailV2(_args.security, _args.fields.OfType<QuoteField>().ToList(), _args.start_time, _args.end_time);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new transaction_detail_ReplyData(new Weldalio.Core.TransactionDetailReplyData(response));
        }
    }

    /// <summary>The trade push job of a TraderDetailSubscriptionArgs on the running DataCenter.</summary>
    internal class TraderDetailSubscription : Subscription
    {
        private readonly TraderDetailSubscriptionArgs _args;
        private readonly object _lock = new object();
        private DataPushJob _job;
        private bool _cancelled;

        public TraderDetailSubscription(TraderDetailSubscriptionArgs args)
        {
            _args = args;
        }

        protected override void OnSubscribe()
        {
            lock (_lock)
            {
                if (_cancelled) return;
                _job = NewProtocol.DataCenter.SubscribeTraderDetailV2(_args.security, _args.fields.OfType<QuoteField>().ToList());
                _job.Pushed += (_, data_response) => PushHandler?.Invoke(new TraderDetailPushdata(new Weldalio.Core.TransactionDetailReplyData(data_response as DataResponseV2)));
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
