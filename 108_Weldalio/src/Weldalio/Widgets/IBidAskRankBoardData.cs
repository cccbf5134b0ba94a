using System;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A source of the bid/ask rank board's order queue (one price level's orders, or the ranked
    /// queue pushed by Level-2): started with the side key ("buy"/"sell") and the security, it
    /// raises OnIndexChanged with each queue it gets.
    /// </summary>
    internal interface IBidAskRankBoardData
    {
        /// <summary>Whether IndexTimeSearch can find an exact time in the queue.</summary>
        bool SupportLocateExactly { get; }

        event EventHandler<IndexEventArgs> OnIndexChanged;

        void Clear();

        bool IndexTimeSearch(DateTime time);

        Task StartDataFeed(string key, Security security);

        void StopDataFeed();
    }
}
