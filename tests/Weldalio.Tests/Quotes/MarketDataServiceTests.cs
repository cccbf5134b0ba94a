using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.MarketData.Events;
using Weldalio.MarketData.Registry;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class MarketDataServiceTests
    {
        private static string Config(string marketId, int totalStock, string codes) =>
            $"[Market_{marketId}]\nFullName=Test Exchange\nShortName=TX\nNew_Minute=1\nSubMarkets=USHA\nTimeCount=1\n" +
            "Time0_Date=20261214\nTime0_CallAuction=0915-0925\nTime0_Trading=0930-1130, 1300-1500\nTime0_ClosingCallAuction=1457-1500\nTime0_AfterHours=2100-0230\n" +
            $"[Market_{marketId}_USHA]\nTotalStock={totalStock}\nTimeIndex=0\nCodes0={codes}\n";

        [Fact]
        public void LoadedMarketGivesItsSessionsAndCodes()
        {
            var service = MarketDataService.Instance;
            service.InitializeFromString(Config("TXA", 2, "600000,600004"));

            var day = new DateTime(2026, 12, 14);
            var trading = service.GetTradingPeriods("TXA");
            Assert.Equal(new[] { day.AddHours(9.5), day.AddHours(13) }, trading.Select(p => p.Start));
            Assert.True(trading[1].Contains(day.AddHours(15)));
            Assert.False(trading[0].Contains(day.AddHours(12)));
            Assert.Equal(day.AddDays(1).AddHours(2.5), service.GetAfterHoursPeriods("TXA")[0].End);   // past midnight
            Assert.Equal(day.AddHours(9.25), service.GetOpenTime("TXA"));
            Assert.Equal("1", service.GetMarketCategory("TXA").NewMinute);

            Assert.Equal(new[] { "600000", "600004" }, service.GetCodes("TXA", "USHA", 0));
            Assert.Same(service.GetMarketTime("TXA", 0), service.GetMarketTime("TXA", "USHA", "600004"));
            Assert.Null(service.GetMarketTime("TXA", "USHA", "000001"));
            Assert.Null(service.GetMarketTime("TXA", 1));
            Assert.Null(service.GetCodes("NONE", "USHA", 0));
        }

        [Fact]
        public void ReloadPublishesTheSecuritiesASubMarketGained()
        {
            var service = MarketDataService.Instance;
            var published = new List<MarketInitializedEventArgs>();
            service.MarketInitializedEvent.Subscribe(published.Add, true);

            service.InitializeFromString(Config("TXB", 1, "600000"));
            service.InitializeFromString(Config("TXB", 1, "600000"));                 // nothing changed
            service.InitializeFromString(Config("TXB", 2, "600000,600009"));

            var mine = published.Select(e => e.InitializedMarkets.SingleOrDefault(m => m.MarketId == "TXB")).Where(m => m != null).ToList();
            Assert.Equal(2, mine.Count);
            Assert.Empty(mine[0].CodeDeltas);                                          // first load: all changed, no deltas
            Assert.Equal(Market.Parse("USHA"), mine[1].ChangedSubMarketIds.Single());
            Assert.Equal(Security.FromString(Market.Parse("USHA"), "600009"), mine[1].CodeDeltas.Values.Single().Added.Single());
        }
    }
}
