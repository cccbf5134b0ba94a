using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks for the latest unusual events (the short-term events) of a market, at most count of them;
    /// the reply is an UnusualEventReplyData.
    /// </summary>
    public class UnusualEventRequestArgs : RequestArgs
    {
        public UnusualEventRequestArgs(Market market, uint count)
        {
            this.market = market;
            this.count = count;
        }

        public Market market { get; }

        public uint count { get; }

        public override bool IsBad
        {
            get { return Market.IsNullOrBad(market) || count == 0; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new UnusualEventRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>One unusual event: its time and the values of its fields (type, code, name, amount, colour, ...).</summary>
    public class UnusualEventReplyDataItem : Weldalio.Core.UnusualEventReplyDataItem
    {
        public UnusualEventReplyDataItem(System.DateTime date_time, Dictionary<Field, FieldValue> field_values)
            : base(date_time, field_values)
        {
        }

        /// <summary>
        /// An event record of the server, timed by its time stamp in microseconds; its quote fields are
        /// named as the old SDK's catalog names them (QuoteField.FromID), the names its readers look up.
        /// </summary>
        internal static UnusualEventReplyDataItem FromRecord(IDictionary<Field, object> record)
        {
            var values = new Dictionary<Field, FieldValue>();
            object stamp = null;
            foreach (var kv in record)
            {
                values[kv.Key is QuoteField ? QuoteField.FromID(kv.Key.FieldID) : kv.Key] = new FieldValue(kv.Value);
                if (kv.Key.FieldID == QuoteFields.time_stamp.FieldID)
                {
                    stamp = kv.Value;
                }
            }
            long micro_seconds = stamp == null ? 0 : System.Convert.ToInt64(stamp);
            return new UnusualEventReplyDataItem(WeldalioHelper.ConvertMicroSecondsStampToDateTime(micro_seconds), values);
        }

        internal static List<UnusualEventReplyDataItem> FromResponse(DataResponseV3 response)
        {
            return new WatchAssistDataV3(response).data.Select(FromRecord).ToList();
        }
    }

    /// <summary>The events an UnusualEventRequestArgs request found, in the server's order.</summary>
    public class UnusualEventReplyData : ReplyData
    {
        public UnusualEventReplyData(List<UnusualEventReplyDataItem> data)
        {
            this.data = data;
        }

        public List<UnusualEventReplyDataItem> data { get; }
    }

    internal class UnusualEventRequest : DataCenterRequest<DataResponseV3>
    {
        private readonly UnusualEventRequestArgs _args;

        public UnusualEventRequest(UnusualEventRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV3> Fetch()
        {
            return NewProtocol.DataCenter.RequestShortTermEventsV3Async(_args.market, (int)_args.count);
        }

        protected override ReplyData MakeReply(DataResponseV3 response)
        {
            return new UnusualEventReplyData(UnusualEventReplyDataItem.FromResponse(response));
        }

        protected override string Failure(DataResponseV3 response)
        {
            return response == null || response.IsBad ? "unusual events of " + _args.market + " failed" : null;
        }
    }

    /// <summary>
    /// Subscribes a market's new unusual events; each push is an UnusualSubscribeData with them.
    /// </summary>
    public class UnusualEventSubscriptionArgs : SubscriptionArgs
    {
        public UnusualEventSubscriptionArgs(Market market)
        {
            this.market = market;
        }

        public Market market { get; }

        public override bool IsBad
        {
            get { return Market.IsNullOrBad(market); }
        }

        public override string subscrib_info
        {
            get { return "unusual events " + market; }
        }

        internal override Subscription MakeSubscription()
        {
            return new UnusualEventSubscription(this);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new UnusualEventSubscriptor(this, impl);
        }
    }

    /// <summary>The handle of an unusual-event subscription; its pushes carry UnusualSubscribeData.</summary>
    public class UnusualEventSubscriptor : Subscriptor
    {
        internal UnusualEventSubscriptor(SubscriptionArgs args, Subscription impl)
            : base(args, impl)
        {
        }
    }

    /// <summary>The new unusual events of one push.</summary>
    public class UnusualSubscribeData : PushData
    {
        public UnusualSubscribeData(List<UnusualEventReplyDataItem> data)
        {
            this.data = data;
        }

        public List<UnusualEventReplyDataItem> data { get; }
    }

    /// <summary>The short-term event push job ("add": the new events) of a market on the running DataCenter.</summary>
    internal class UnusualEventSubscription : Subscription
    {
        private readonly UnusualEventSubscriptionArgs _args;
        private readonly object _lock = new object();
        private DataPushJob _job;
        private bool _cancelled;

        public UnusualEventSubscription(UnusualEventSubscriptionArgs args)
        {
            _args = args;
        }

        protected override void OnSubscribe()
        {
            lock (_lock)
            {
                if (_cancelled) return;
                _job = NewProtocol.DataCenter.SubscribeShortTermEventsV3(_args.market, "add");
                _job.Pushed += (_, data_response) =>
                {
                    if (data_response is DataResponseV3 response)
                    {
                        PushHandler?.Invoke(new UnusualSubscribeData(UnusualEventReplyDataItem.FromResponse(response)));
                    }
                };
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
