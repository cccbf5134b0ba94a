/*
 * Maps a trade time to the same-day minute-candle time that should carry its marker, or null. When
 * sessions are given, a session-redirected time must match a candle exactly, and a trade at a
 * session end prefers that end's candle. Otherwise the first candle at or after the trade wins,
 * and a trade after the last candle gets the last one only if it lies inside a session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component;

internal static class CandleTradeTimeResolver
{
    /// <summary>
    /// With no sessions, a trade after the last candle yields null.
    /// </summary>
    public static DateTime? ResolveMinuteCandleTime(DateTime tradeTime, IReadOnlyList<DateTime> candleTimes)
    {
        return ResolveMinuteCandleTime(tradeTime, candleTimes, null);
    }

    public static DateTime? ResolveMinuteCandleTime(DateTime tradeTime,
        IReadOnlyList<DateTime> candleTimes,
        IEnumerable<TradeSessionDisplayTimeResolver.TradingSession> sessions,
        TradeSessionDisplayTimeResolver.TradingSession? closeAuctionSession = null,
        IEnumerable<DateTime> normalAxisTimes = null,
        bool isHongKong = false)
    {
        // An unset (MinValue) trade time or an empty candle list gives null.
        if (tradeTime == DateTime.MinValue || candleTimes == null || candleTimes.Count == 0)
        {
            return null;
        }

        var sameDayCandleTimes = candleTimes.Where(candleTime => candleTime.Date == tradeTime.Date)
            .OrderBy(candleTime => candleTime).ToList();
        if (sameDayCandleTimes.Count == 0)
        {
            return null;
        }

        // A session counts for the day when either its start or its end falls on the trade's date.
        var resolvedSessions = sessions?.Where(session => session.Start.Date == tradeTime.Date || session.End.Date == tradeTime.Date)
            .OrderBy(session => session.Start).ToList();
        bool isCloseAuctionTrade = resolvedSessions?.Any(session => tradeTime >= session.Start && tradeTime <= session.End) == true;

        if (resolvedSessions != null && resolvedSessions.Count > 0)
        {
            var sessionDisplayTime = TradeSessionDisplayTimeResolver.Resolve(
                tradeTime, resolvedSessions, closeAuctionSession, normalAxisTimes, isHongKong);

            // A redirected time never falls through to the nearest-candle search below.
            if (sessionDisplayTime != tradeTime)
            {
                var resolvedSessionCandleTime = sameDayCandleTimes.FirstOrDefault(candleTime => candleTime == sessionDisplayTime);
                if (resolvedSessionCandleTime != default)
                {
                    return resolvedSessionCandleTime;
                }
                return null;
            }

            var sessionEndCandleTime = resolvedSessions
                .Where(session => session.End == tradeTime)
                .Select(session => sameDayCandleTimes.FirstOrDefault(candleTime => candleTime == session.End))
                .FirstOrDefault(candleTime => candleTime != default);
            if (sessionEndCandleTime != default)
            {
                return sessionEndCandleTime;
            }
        }

        // Example: candles 09:31 and 09:32; a trade at 09:31:20 skips 09:31 and returns 09:32,
        // while 09:31:00 returns 09:31.
        for (int i = 0; i < sameDayCandleTimes.Count; i++)
        {
            var candleTime = sameDayCandleTimes[i];
            if (candleTime == tradeTime)
            {
                return candleTime;
            }

            if (candleTime <= tradeTime)
            {
                continue;
            }

            var previousCandleTime = i == 0 ? DateTime.MinValue : sameDayCandleTimes[i - 1];
            if (previousCandleTime <= tradeTime && tradeTime < candleTime)
            {
                return candleTime;
            }
        }

        return isCloseAuctionTrade
            ? sameDayCandleTimes[sameDayCandleTimes.Count - 1]
            : null;
    }
}
