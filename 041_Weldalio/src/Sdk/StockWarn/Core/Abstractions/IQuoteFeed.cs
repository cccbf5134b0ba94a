using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>The kind of market data a condition watches.</summary>
    public enum FeedKind
    {
        /// <summary>Real-time quote fields.</summary>
        Quote,
    }

    /// <summary>The market data the warn monitor reads: one query, or a push subscription.</summary>
    public interface IQuoteFeed
    {
        /// <summary>Raised when subscriptions are lost (market change, reconnect) and must be made again.</summary>
        event Action Reset;

        /// <summary>The current values; securities without data are left out.</summary>
        Task<IReadOnlyList<QuoteTick>> QueryAsync(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields);

        /// <summary>Pushes each update to onTick until the returned handle is disposed.</summary>
        IDisposable Subscribe(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields, Action<QuoteTick> onTick);
    }
}
