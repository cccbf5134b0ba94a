using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>A trading day's sessions from the trade-time table the server sends for a security.</summary>
    public class TradeDayTimeTests
    {
        [Fact]
        public void ASessionPastMidnightEndsTheNextDayAuctionsAreLeftOutAndASpecialDayReplacesTheTimetable()
        {
            var table = new TradeDayTime { TradeDays = new List<string> { "20261211", "20261214", "20261215" } };
            table.CommonTradeTimes[Tuple.Create("20260101", "20261231")] = new List<TradeTime>
            {
                new TradeTime { StartTime = "210000", EndTime = "023000", DateOffset = -3, TimeType = "continuous" },
                new TradeTime { StartTime = "085500", EndTime = "090000", TimeType = "auction" },
                new TradeTime { StartTime = "090000", EndTime = "101500", TimeType = "continuous" },
            };
            table.SpecialTradeTimes["20261211"] = new List<TradeTime> { new TradeTime { StartTime = "20261211090000", EndTime = "20261211113000" } };
            var manager = TradeDayAndTimeManager.GetInstance();

            var monday = manager.GetTradeTimeListByTradeDay(table, "20261214", null);
            var friday = manager.GetTradeTimeListByTradeDay(table, "20261211", null);

            Assert.Equal(new[]
            {
                Tuple.Create(new DateTime(2026, 12, 11, 21, 0, 0), new DateTime(2026, 12, 12, 2, 30, 0)),
                Tuple.Create(new DateTime(2026, 12, 14, 9, 0, 0), new DateTime(2026, 12, 14, 10, 15, 0)),
            }, monday);
            Assert.Equal(new[] { Tuple.Create(new DateTime(2026, 12, 11, 9, 0, 0), new DateTime(2026, 12, 11, 11, 30, 0)) }, friday);
        }

        [Fact]
        public void ASessionOffsetPastTheLastListedTradeDayIsLeftOut()
        {
            var table = new TradeDayTime { TradeDays = new List<string> { "20261214", "20261215" } };
            table.CommonTradeTimes[Tuple.Create("20260101", "20261231")] = new List<TradeTime>
            {
                new TradeTime { StartTime = "210000", EndTime = "023000", DateOffset = -1, IsOffsetTradeDay = true, TimeType = "continuous" },
            };

            Assert.Empty(TradeDayAndTimeManager.GetInstance().GetTradeTimeListByTradeDay(table, "20261215", null));
        }

        [Fact]
        public void ACandleTimeBeltRequestGoesBackToTheSecuritysZoneForMinuteCandlesAndKeepsTheDateOtherwise()
        {
            var shownInLocalTime = new Weldalio.Core.ConvertTimeArg { TimeZone = 0, TimeZoneConvert = -28800 };
            var manager = TradeDayAndTimeManager.GetInstance();

            var minute = manager.ConvertCandleRequestTime(shownInLocalTime, new DateTime(2026, 12, 14, 17, 30, 0), Weldalio.Core.Security.BadSecurity, Weldalio.Core.Periods.one_min);
            var day = manager.ConvertCandleRequestTime(shownInLocalTime, new DateTime(2026, 12, 14), Weldalio.Core.Security.BadSecurity, Weldalio.Core.Periods.day);

            Assert.Equal(new DateTime(2026, 12, 14, 9, 30, 0).to_garvitia_time().ToString(), minute);
            Assert.Equal("20261214", day);
        }
    }
}
