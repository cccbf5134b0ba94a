using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.SnapFlux.Services.Subscription
{
    /// <summary>
    /// The push wrappers that transcoded data is handed to, by security (and, for quote data,
    /// by subscription).
    /// </summary>
    public interface IPushService
    {
        void RegisterRealtimePush(Security security, IPushWrapper<IRealtimeSubScribeData> wrapper);

        void RegisterQuotePush(Security security, SubscriptionContext subscriptionContext, IPushWrapper<IQuoteSubscribeData> wrapper);

        void UnregisterPush(Security security, DataType dataType);

        IEnumerable<IPushWrapper<IRealtimeSubScribeData>> GetRealtimePushWrappers(Security security);

        IEnumerable<IPushWrapper<IQuoteSubscribeData>> GetQuotePushWrappers(Security security, SubscriptionContext subscriptionContext);
    }
}
