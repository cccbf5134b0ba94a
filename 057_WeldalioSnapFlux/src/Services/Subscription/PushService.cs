using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.SnapFlux.Services.Subscription
{
    /// <summary>
    /// Keeps the push wrappers of each security: real-time ones, and quote ones under the
    /// subscription (data type and period) they were registered for. The quote session creates it
    /// for its SnapFluxManager.
    /// </summary>
    public class PushService : IPushService
    {
        private readonly ILogger<PushService> _logger;
        private readonly ConcurrentDictionary<Security, List<IPushWrapper<IRealtimeSubScribeData>>> _realtime = new ConcurrentDictionary<Security, List<IPushWrapper<IRealtimeSubScribeData>>>();
        private readonly ConcurrentDictionary<Security, List<KeyValuePair<SubscriptionContext, IPushWrapper<IQuoteSubscribeData>>>> _quote = new ConcurrentDictionary<Security, List<KeyValuePair<SubscriptionContext, IPushWrapper<IQuoteSubscribeData>>>>();

        public PushService(ILogger<PushService> logger = null)
        {
            _logger = logger;
        }

        public void RegisterRealtimePush(Security security, IPushWrapper<IRealtimeSubScribeData> wrapper)
        {
            var wrappers = _realtime.GetOrAdd(security, _ => new List<IPushWrapper<IRealtimeSubScribeData>>());
            lock (wrappers)
            {
                if (!wrappers.Contains(wrapper))
                    wrappers.Add(wrapper);
            }
        }

        public void RegisterQuotePush(Security security, SubscriptionContext subscriptionContext, IPushWrapper<IQuoteSubscribeData> wrapper)
        {
            var wrappers = _quote.GetOrAdd(security, _ => new List<KeyValuePair<SubscriptionContext, IPushWrapper<IQuoteSubscribeData>>>());
            lock (wrappers)
            {
                wrappers.Add(new KeyValuePair<SubscriptionContext, IPushWrapper<IQuoteSubscribeData>>(subscriptionContext, wrapper));
            }
        }

        /// <summary>
        /// RealTime drops the security's real-time wrappers; another type drops its quote wrappers
        /// of that type, whatever their period.
        /// </summary>
        public void UnregisterPush(Security security, DataType dataType)
        {
            if (dataType == DataType.RealTime)
            {
                _realtime.TryRemove(security, out _);
            }
            else if (_quote.TryGetValue(security, out var wrappers))
            {
                lock (wrappers)
                {
                    wrappers.RemoveAll(pair => pair.Key.DataType == dataType);
                }
            }
            _logger?.LogDebug("push wrappers of {Security} for {DataType} removed", security, dataType);
        }

        public IEnumerable<IPushWrapper<IRealtimeSubScribeData>> GetRealtimePushWrappers(Security security)
        {
            if (!_realtime.TryGetValue(security, out var wrappers))
                return Enumerable.Empty<IPushWrapper<IRealtimeSubScribeData>>();
            lock (wrappers)
            {
                return wrappers.ToList();
            }
        }

        /// <summary>
        /// The wrappers registered under an equal subscription (same data type and period).
        /// </summary>
        public IEnumerable<IPushWrapper<IQuoteSubscribeData>> GetQuotePushWrappers(Security security, SubscriptionContext subscriptionContext)
        {
            if (!_quote.TryGetValue(security, out var wrappers))
                return Enumerable.Empty<IPushWrapper<IQuoteSubscribeData>>();
            lock (wrappers)
            {
                return wrappers.Where(pair => Equals(pair.Key, subscriptionContext)).Select(pair => pair.Value).ToList();
            }
        }
    }
}
