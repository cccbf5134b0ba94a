using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The minute candle a trade point is drawn on (CandleTradeTimeResolver with the trade sessions' display times):
    /// the candle that closes after the trade, a trade in the lunch break on the morning's last candle, none on
    /// another day.
    /// </summary>
    public class TradePointCandleTimeTests
    {
        // The resolvers are internal to the chart components (their users name WPF types), so they are reached as the
        // components reach them.
        private static readonly Type Resolver = typeof(Security).Assembly.GetType("Weldalio.DataVisualization.Component.CandleTradeTimeResolver");
        private static readonly Type Session = typeof(Security).Assembly.GetType("Weldalio.DataVisualization.Component.TradeSessionDisplayTimeResolver+TradingSession");

        private static DateTime? CandleOf(DateTime trade, List<DateTime> candles, params (DateTime Start, DateTime End)[] sessions)
        {
            var list = Array.CreateInstance(Session, sessions.Length);
            for (int i = 0; i < sessions.Length; i++)
            {
                list.SetValue(Activator.CreateInstance(Session, sessions[i].Start, sessions[i].End), i);
            }
            var resolve = Resolver.GetMethods().Single(m => m.Name == "ResolveMinuteCandleTime" && m.GetParameters().Length == 6);
            return (DateTime?)resolve.Invoke(null, new object[] { trade, candles, list, null, null, false });
        }

        [Fact]
        public void TradesLandOnTheCandleOfTheirSessionTime()
        {
            var day = new DateTime(2024, 6, 3);
            var candles = new List<DateTime>();
            for (var t = day.AddHours(9.5).AddMinutes(1); t <= day.AddHours(11.5); t = t.AddMinutes(1)) candles.Add(t);
            for (var t = day.AddHours(13).AddMinutes(1); t <= day.AddHours(15); t = t.AddMinutes(1)) candles.Add(t);
            var sessions = new[] { (day.AddHours(9.5), day.AddHours(11.5)), (day.AddHours(13), day.AddHours(15)) };

            Assert.Equal(day.AddHours(9).AddMinutes(32), CandleOf(day.AddHours(9).AddMinutes(31).AddSeconds(20), candles, sessions));
            Assert.Equal(day.AddHours(11.5), CandleOf(day.AddHours(12).AddMinutes(10), candles, sessions));
            Assert.Equal(day.AddHours(15), CandleOf(day.AddHours(15), candles, sessions));
            Assert.Null(CandleOf(day.AddDays(1).AddHours(10), candles, sessions));
        }
    }
}
