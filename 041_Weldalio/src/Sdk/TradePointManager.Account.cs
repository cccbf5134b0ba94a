using System;
using Weldalio.Core;
using Weldalio.Sdk.Config;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trade client's sync messages as the main widget and the trade protocol handlers hand them on
    /// (written from those callers): the account of the K-line points ("qsid=...&amp;zjzh=..."), the
    /// client's buy/sell-point states, clearing the points when the client logs out or the account
    /// changes, and the charts told to draw their points again (<see cref="BtsPonitReplotEvent"/>: the
    /// "DAY" period for the candle charts, the trend for the others).
    /// </summary>
    public partial class TradePointManager
    {
        /// <summary>Whether the trade client supports the buy/sell points (its sync state 11 says it does not).</summary>
        public bool IsBSSupport { get; set; }

        /// <summary>Whether the buy/sell points are signed for (sync states 9 and 12 clear it).</summary>
        public bool IsBSSigned { get; set; }

        /// <summary>The broker id and fund account of today's points (sync state 9).</summary>
        public string BSQSID { get; private set; }

        public string BSZJZH { get; private set; }

        /// <summary>
        /// The K-line points' account as one key, broker id then fund account: the name of its points'
        /// folder under the user's BSData, which the trade client's remove message names the same way.
        /// </summary>
        public string CandleZjzh => (CANDLEQSID ?? string.Empty) + (CANDLEZJZH ?? string.Empty);

        /// <summary>Today's points' account from the client's message (its qsid and zjzh fields).</summary>
        public void ParseBSAccountInfo(string message)
        {
            BSQSID = FieldOf(message, "qsid");
            BSZJZH = FieldOf(message, "zjzh");
        }

        /// <summary>The K-line points' account from the client's message (its qsid and zjzh fields).</summary>
        public void ParseCnadleBSAccountInfo(string message)
        {
            CANDLEQSID = FieldOf(message, "qsid");
            CANDLEZJZH = FieldOf(message, "zjzh");
        }

        /// <summary>
        /// Drops the points held: with <paramref name="candleOnly"/> the K-line (history) points alone,
        /// as when the K-line account changes; else every point, both accounts and the waiting trend
        /// requests, as when the client logs out or its points file is removed.
        /// </summary>
        public void Clear(bool candleOnly = false)
        {
            lock (_pointsLock)
            {
                _historyPoints.Clear();
                _historyTrendDetailPoints.Clear();
                if (!candleOnly)
                {
                    _trendPoints.Clear();
                }
            }
            if (!candleOnly)
            {
                while (_pendingTrendRequests.TryDequeue(out _))
                {
                }
                _candleQsid = null;
                _candleZjzh = null;
                BSQSID = null;
                BSZJZH = null;
            }
        }

        /// <summary>The charts draw all their points again (the client's data changed).</summary>
        public void RefreshDataReply()
        {
            RefreshBTSTrendDataReply();
            RefreshBTSCandleDataReply();
        }

        /// <summary>The trend charts draw their points again.</summary>
        public void RefreshBTSTrendDataReply()
        {
            AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = Periods.trend });
        }

        /// <summary>The candle charts draw their points again.</summary>
        public void RefreshBTSCandleDataReply()
        {
            AggregatorInstance.EventAggregator.Publisher(new BtsPonitReplotEvent { BTSPeriod = Periods.day });
        }

        /// <summary>The value of one "name=value" field of a message whose fields are joined by '&amp;'; null when absent.</summary>
        internal static string FieldOf(string message, string name)
        {
            foreach (var field in (message ?? string.Empty).Split('&'))
            {
                int equals = field.IndexOf('=');
                if (equals > 0 && string.Equals(field.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return field.Substring(equals + 1);
                }
            }
            return null;
        }
    }
}
