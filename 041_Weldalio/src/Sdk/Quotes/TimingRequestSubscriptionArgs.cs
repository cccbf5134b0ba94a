using System.Threading;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// A subscription that sends one request at once and again every interval (milliseconds)
    /// until it is cancelled; each reply is pushed as a TimingRequestPushData.
    /// </summary>
    public class TimingRequestSubscriptionArgs : SubscriptionArgs
    {
        private readonly string _info;

        public TimingRequestSubscriptionArgs(string info, RequestArgs request_args, int interval)
        {
            _info = info;
            this.request_args = request_args;
            this.interval = interval;
        }

        public RequestArgs request_args { get; }

        public int interval { get; }

        public override bool IsBad
        {
            get { return request_args == null || request_args.IsBad || interval <= 0; }
        }

        public override string subscrib_info
        {
            get { return _info; }
        }

        internal override Subscription MakeSubscription()
        {
            return new TimingRequestSubscription(request_args, interval);
        }

        internal override Subscriptor MakeSubscriptor(Subscription impl)
        {
            return new Subscriptor(this, impl);
        }
    }

    /// <summary>
    /// The reply of one of a TimingRequestSubscriptionArgs' requests.
    /// </summary>
    public class TimingRequestPushData : PushData
    {
        public TimingRequestPushData(ReplyData request_ReplyData)
        {
            this.request_ReplyData = request_ReplyData;
        }

        public ReplyData request_ReplyData { get; }
    }

    internal class TimingRequestSubscription : Subscription
    {
        private readonly RequestArgs _args;
        private readonly int _interval;
        private readonly object _lock = new object();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private Timer _timer;
        private BaseRequest _request;

        public TimingRequestSubscription(RequestArgs args, int interval)
        {
            _args = args;
            _interval = interval;
        }

        protected override void OnSubscribe()
        {
            lock (_lock)
            {
                if (!_cancel.IsCancellationRequested)
                {
                    _timer = new Timer(_ => Send(), null, 0, _interval);
                }
            }
        }

        private void Send()
        {
            BaseRequest request;
            lock (_lock)
            {
                if (_cancel.IsCancellationRequested) return;
                request = _args.MakeRequest(reply => PushHandler?.Invoke(new TimingRequestPushData(reply)), fail => logger.error(fail.message));
                _request = request;
            }
            request.SendAsync(_cancel.Token);
        }

        public override void Cancel()
        {
            lock (_lock)
            {
                _cancel.Cancel();
                _timer?.Dispose();
                _timer = null;
                _request?.Cancel();
                _request = null;
            }
        }
    }
}
