using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Component
{
    internal static class TradeSessionDisplayTimeResolver
    {
        internal readonly struct TradingSession
        {
            public TradingSession(DateTime start, DateTime end)
            {
                Start = start;
                End = end;
            }

            public DateTime Start { get; }
            public DateTime End { get; }
        }

        /// <summary>
        /// Moves a trade time onto a time the axis shows. Close-auction times are checked first. A
        /// time in a break between sessions moves to the end of the earlier session; a time before
        /// the first session moves to its start; a time after the last session moves to that
        /// session's end. MinValue or null sessions are returned as they are.
        /// </summary>
        public static DateTime Resolve(
            DateTime tradeTime,
            IEnumerable<TradingSession> sessions,
            TradingSession? closeAuctionSession = null,
            IEnumerable<DateTime> normalAxisTimes = null,
            bool isHongKong = false)
        {
            if (tradeTime == DateTime.MinValue || sessions == null)
            {
                return tradeTime;
            }

            var orderedSessions = sessions.OrderBy(session => session.Start).ToList();
            var closeAuctionTime = ResolveCloseAuctionDisplayTime(tradeTime, orderedSessions, closeAuctionSession, normalAxisTimes, isHongKong);
            if (closeAuctionTime != null)
            {
                return closeAuctionTime.Value;
            }

            TradingSession? previousSession = null;
            foreach (var session in orderedSessions)
            {
                // The break counts the first minute of the next session as part of the gap, so a
                // trade exactly at the next session's open moves back to the earlier close.
                // Example: sessions 9:30–11:30 and 13:00–15:00 show a 13:00 trade at 11:30.
                if (previousSession != null && previousSession.Value.End < session.Start)
                {
                    var gapStart = previousSession.Value.End;
                    var gapEnd = session.Start;
                    if (tradeTime > gapStart && tradeTime <= gapEnd)
                    {
                        return gapStart;
                    }
                }

                if (tradeTime >= session.Start && tradeTime <= session.End)
                {
                    return tradeTime;
                }

                if (tradeTime < session.Start)
                {
                    return previousSession?.End ?? session.Start;
                }

                previousSession = session;
            }

            return previousSession?.End ?? tradeTime;
        }

        private static DateTime? ResolveCloseAuctionDisplayTime(
            DateTime tradeTime,
            IReadOnlyList<TradingSession> sessions,
            TradingSession? closeAuctionSession,
            IEnumerable<DateTime> normalAxisTimes,
            bool isHongKong)
        {
            // Applies only to trades on the auction day that fall strictly after the auction
            // starts.
            if (closeAuctionSession == null || tradeTime.Date != closeAuctionSession.Value.Start.Date || tradeTime <= closeAuctionSession.Value.Start)
            {
                return null;
            }

            var closeStart = closeAuctionSession.Value.Start;
            var closeEnd = closeAuctionSession.Value.End;
            var preceding = FindNormalSessionEnd(sessions, closeStart);
            var preceed = preceding ?? closeEnd;

            // During the auction a trade shows at the auction start. For Hong Kong only the first
            // axis step does; later trades show at the end of the normal session that holds the
            // auction start, or at the auction end if there is none.
            if (tradeTime < closeEnd)
            {
                if (!isHongKong)
                {
                    return closeStart;
                }

                var hkFirstAuctionEnd = closeStart.AddMinutes(GetAxisMinuteUnit(normalAxisTimes));
                return tradeTime <= hkFirstAuctionEnd ? closeStart : preceed;
            }

            return preceed;
        }

        public static DateTime? FindNormalSessionEnd(IEnumerable<TradingSession> sessions, DateTime auctionStart)
        {
            if (sessions == null)
            {
                return null;
            }

            // Picks the earliest end among sessions that hold the auction start; the start itself
            // is excluded and the end is included.
            return sessions
                .Where(session => session.Start < auctionStart && auctionStart <= session.End)
                .Select(session => (DateTime?)session.End)
                .OrderBy(end => end)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gives the smallest positive gap between axis times in minutes, or 1 when there is none.
        /// Example: 9:30, 9:31 and 9:33 give 1.
        /// </summary>
        private static double GetAxisMinuteUnit(IEnumerable<DateTime> normalAxisTimes)
        {
            if (normalAxisTimes == null)
            {
                return 1.0;
            }

            var sortedTimes = normalAxisTimes.Distinct().OrderBy(time => time).ToList();
            double minimum = 0;
            for (int i = 1; i < sortedTimes.Count; i++)
            {
                var delta = (sortedTimes[i] - sortedTimes[i - 1]).TotalMinutes;
                if (delta <= 0)
                {
                    continue;
                }

                if (minimum == 0 || delta < minimum)
                {
                    minimum = delta;
                }
            }

            return minimum > 0 ? minimum : 1.0;
        }
    }
}
