using System;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The time info the trend chart reads its axis and auctions from: a today-time-info reply
    /// (key=value lines) saved for a security, then read back as sessions, spans and flags.
    /// </summary>
    public class MarketTimeInfoTests
    {
        static long Packed(DateTime t) => ((long)(t.Year - 1900) << 20) | ((long)t.Month << 16) | ((long)t.Day << 11) | ((long)t.Hour << 6) | (long)t.Minute;

        static long Unix(DateTime local) => new DateTimeOffset(local).ToUnixTimeSeconds();

        [Fact]
        public void SavedReplyGivesSessionsAuctionsAndFlags()
        {
            var day = new DateTime(2026, 12, 11);
            var security = new Security("USHA600999");
            var service = new time_zone_market_info_service();
            string minutes = string.Join(",", new[] { 9.5, 11.5, 13, 15 }.Select(h => Packed(day.AddHours(h))));
            string auctions = string.Join(",", new[] { 9.25, 9.5, 14.95, 15 }.Select(h => Unix(day.AddHours(h))));
            service.SaveData(security, $"timeindex={minutes}\nauctiontime={auctions}\nmarkettimezone=-28800\ndaylight=0\nnewminute=1\ntradedate=20261211\nbad line");

            Assert.Equal("202612110930,202612111130,202612111300,202612111500", service.GetSession(security));
            var sessions = service.GetTradeTime(security, true);
            Assert.Equal(2, sessions.Count);
            Assert.Equal(day.AddHours(13), sessions[1].start);
            Assert.Equal(day.AddHours(15), sessions[1].stop);

            Assert.Equal(day.AddHours(9.25), service.GetAuctionTimeSpan(security).start);
            Assert.Equal(day.AddHours(14.95), service.GetAuctionTimeSpan(security, true).start);
            Assert.Equal("202612110915,202612110930,202612111457,202612111500", service.GetAuctiontimeSession(security));
            Assert.True(service.IsNewTime(security));
            Assert.True(service.IsLastTradeDate(security, day.AddHours(10)));
            Assert.False(service.IsLastTradeDate(security, day.AddDays(-1)));

            // A new day in another market keeps the data; in its own market drops it.
            service.MarketChanged("HKSTOCK");
            Assert.Equal("20261211", service.GetTradeDate(security));
            service.MarketChanged(security.Market.ToString());
            Assert.Equal(string.Empty, service.GetSession(security));
            Assert.Null(service.GetAuctionTimeSpan(security));
            Assert.False(service.IsNewTime(security));
        }

        [Fact]
        public void SessionTimesMoveToTheTargetZone()
        {
            var arg = new ConvertTimeArg { TimeZone = 18000, TimeZoneConvert = -28800, IsDayLight = true };
            var spans = TradeTimeSpanCollectionHelper.GetTradeTime(new Security("USHA600999").Market, "202612110930,202612111600,", arg);
            Assert.Single(spans);
            // From UTC-5 with daylight saving (UTC-4) to UTC+8: twelve hours later.
            Assert.Equal(new DateTime(2026, 12, 11, 21, 30, 0), spans[0].start);
            Assert.Equal(new DateTime(2026, 12, 12, 4, 0, 0), spans[0].stop);
        }
    }
}
