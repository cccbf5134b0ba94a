using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.SnapFlux.Services.Subscription
{
    /// <summary>
    /// What is subscribed for a security, so that a snapshot is transcoded only into the types
    /// (and periods) someone asked for. The quote session (DataSessionV1) implements it.
    /// </summary>
    public interface ISubscriptionManager
    {
        IEnumerable<SubscriptionContext> GetSubscriptions(Security security);

        bool IsSubscribed(Security security, DataType dataType);

        IEnumerable<Security> GetSubscribedSecurities();
    }
}
