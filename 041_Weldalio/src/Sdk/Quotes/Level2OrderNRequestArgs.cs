using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for the level-2 orders of a security beyond the five best prices (the
    /// 500-level ranking); the reply is a Level2OrderNReplyData.
    /// </summary>
    public class Level2OrderNRequestArgs : RequestArgs
    {
        public Level2OrderNRequestArgs(Security security)
        {
            this.security = security;
        }

        public Security security { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new Level2OrderNRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The ranked orders a Level2OrderNRequestArgs request got, split into the buy and sell lists.
    /// </summary>
    public class Level2OrderNReplyData : ReplyData
    {
        public Level2OrderNReplyData(BidAsk500RankReplyData reply)
        {
            buy_data = reply.buy_data;
            sell_data = reply.sell_data;
        }

        public List<Dictionary<Field, FieldValue>> buy_data { get; }

        public List<Dictionary<Field, FieldValue>> sell_data { get; }
    }

    /// <summary>
    /// The ranking request of a Level2OrderNRequestArgs through the running DataCenter; a request
    /// that throws is the failure.
    /// </summary>
    internal class Level2OrderNRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly Level2OrderNRequestArgs _args;

        public Level2OrderNRequest(Level2OrderNRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestBidAsk500Rank(_args.security);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new Level2OrderNReplyData(new BidAsk500RankReplyData(response));
        }
    }

    /// <summary>
    /// Subscribes the changes of a security's ranked level-2 orders; each push is a
    /// Level2OrderNPushData.
    /// </summary>
    public class Level2OrderNSubscribeArgs : SubscriptionArgs
    {
        private readonly string _info;

        public Level2OrderNSubscribeArgs(string info, Security security, IEnumerable<Field> fields)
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
            return new Level2OrderNSubscription(this);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new Level2OrderNSubscriptor(this, impl);
        }
    }

    /// <summary>
    /// The handle of a ranked-order subscription; its pushes carry Level2OrderNPushData.
    /// </summary>
    public class Level2OrderNSubscriptor : Subscriptor
    {
        internal Level2OrderNSubscriptor(SubscriptionArgs args, Subscription impl)
            : base(args, impl)
        {
        }
    }

    /// <summary>
    /// The changed price levels of one push; is_full says the push replaces the whole list.
    /// </summary>
    public class Level2OrderNPushData : PushData
    {
        public Level2OrderNPushData(BidAsk500RankPushData push)
        {
            data = push.data ?? new List<Dictionary<Field, FieldValue>>();
            is_full = push.is_full;
        }

        public List<Dictionary<Field, FieldValue>> data { get; }

        public bool is_full { get; }
    }

    /// <summary>
    /// The ranked-order push job of a Level2OrderNSubscribeArgs on the running DataCenter. Only
    /// quote fields go to the server.
    /// </summary>
    internal class Level2OrderNSubscription : Subscription
    {
        private readonly Level2OrderNSubscribeArgs _args;
        private readonly object _lock = new object();
        private DataPushJob _job;
        private bool _cancelled;

        public Level2OrderNSubscription(Level2OrderNSubscribeArgs args)
        {
            _args = args;
        }

        protected override void OnSubscribe()
        {
            lock (_lock)
            {
                if (_cancelled) return;
                _job = NewProtocol.DataCenter.SubscribeBidAsk500Rank(_args.security, _args.fields.OfType<QuoteField>().ToList());
                _job.Pushed += (_, data_response) => PushHandler?.Invoke(new Level2OrderNPushData(new BidAsk500RankPushData(data_response as DataResponseV2)));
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
