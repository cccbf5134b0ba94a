using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Subscribes some fields of some securities at the quote server; each push is a
    /// GenericSubscribePushData holding the changed fields of each security pushed.
    /// </summary>
    public class GenericSubscriptionArgs : SubscriptionArgs
    {
        private readonly string _info;

        public GenericSubscriptionArgs(string info, IEnumerable<Security> securities, IEnumerable<Field> fields)
        {
            _info = info;
            this.securities = securities?.ToList() ?? new List<Security>();
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public GenericSubscriptionArgs(string info, Security security, IEnumerable<Field> fields)
            : this(info, new[] { security }, fields)
        {
        }

        public List<Security> securities { get; }

        public List<Field> fields { get; }

        /// <summary>Travels with the subscription for its push handler (101's limit-up grid).</summary>
        public object user_data { get; set; }

        public override bool IsBad
        {
            get { return securities.Count == 0 || fields.Count == 0 || securities.Any(Security.IsNullOrBad); }
        }

        public override string subscrib_info
        {
            get { return _info; }
        }

        internal override Subscription MakeSubscription()
        {
            return new GenericSubscription(this);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new GenericSubscriptor(this, impl);
        }
    }

    /// <summary>
    /// The push jobs of a GenericSubscriptionArgs on the running DataCenter, one per market.
    /// Only quote fields go to the server.
    /// </summary>
    internal class GenericSubscription : Subscription
    {
        private readonly GenericSubscriptionArgs _args;
        private readonly object _lock = new object();
        private readonly List<DataPushJob> _jobs = new List<DataPushJob>();
        private bool _cancelled;

        public GenericSubscription(GenericSubscriptionArgs args)
        {
            _args = args;
        }

        protected override void OnSubscribe()
        {
            var fields = _args.fields.OfType<QuoteField>().Distinct().ToList();
            var push_fields = fields.ToList();
            DataCenterExtension.ResetClaculatorIds(push_fields, true);
            foreach (var market in _args.securities.GroupBy(it => it.Market))
            {
                lock (_lock)
                {
                    if (_cancelled) return;
                    var job = NewProtocol.DataCenter.SubscribeRealtimeV2(market.Key, market.Select(it => it.Code).Distinct(), push_fields);
                    job.Pushed += (_, data_response) => PushHandler?.Invoke(new GenericSubscribePushData(new Weldalio.Api.Quotes.GenericSubscribePushData(data_response, fields)));
                    _jobs.Add(job);
                }
            }
        }

        public override void Cancel()
        {
            lock (_lock)
            {
                _cancelled = true;
                PushHandler = null;
                foreach (var job in _jobs)
                {
                    job.Stop();
                }
                _jobs.Clear();
            }
        }
    }
}
