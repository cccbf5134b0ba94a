using System;
using System.Collections.Generic;
using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The 大肉大面 plug-in: shares counted by its tip's rules (auction rise; limit price or attack/turn-back
    /// wave, main board or not) and the record the lines are drawn from.
    /// </summary>
    public class MassiveGainOrLossTests
    {
        private sealed class Quotes : IQuerySecurityData
        {
            public readonly Dictionary<Security, Dictionary<Field, double>> Values = new Dictionary<Security, Dictionary<Field, double>>();
            public double GetDoubleValue(Security security, Field field) => Values.TryGetValue(security, out var v) && v.TryGetValue(field, out var d) ? d : double.NaN;
            public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field => fields.ToDictionary(f => f, f => GetDoubleValue(security, f));
            public string GetStringValue(Security security, Field field) => null;
            public bool IsExists(Security security) => Values.ContainsKey(security);

            public Security Add(string id, double rise, double latest, double high, double low, double upper, double lower)
            {
                var share = new Security(id);
                Values[share] = new Dictionary<Field, double>
                {
                    [QuoteFields.rise_percentage] = rise, [QuoteFields.latest] = latest, [QuoteFields.high] = high,
                    [QuoteFields.low] = low, [QuoteFields.upperlim] = upper, [QuoteFields.lowerlim] = lower,
                };
                return share;
            }
        }

        [Fact]
        public void SharesAreCountedByBoardAndPhase()
        {
            var quotes = new Quotes();
            var shares = new List<Security>
            {
                quotes.Add("USHA600001", 9, 11, 11, 10, 11, 9),        // main board at its limit, auction +9%
                quotes.Add("USZA300001", 9, 11.4, 11.4, 10, 12, 8),    // ChiNext: +9% auction is no 大肉; wave 14% < 15%
                quotes.Add("USZA000001", 2, 11.2, 11.2, 10, 12, 8),    // main board wave 12% >= 10%
                quotes.Add("USHA688001", -10, 8.4, 10, 8.4, 12, 8),   // STAR: auction -10%; turn-back -16%
                quotes.Add("USZA000002", -8, 9.5, 10, 9.4, 11, 9),     // main board: auction -8%; -5% in trading
            };
            shares.Add(new Security("USHA600002"));                   // not replied

            Assert.Equal((1, 2), MassiveGainOrLossViewModelBase.CountShares(shares, quotes, auction: true));
            Assert.Equal((2, 1), MassiveGainOrLossViewModelBase.CountShares(shares, quotes, auction: false));
            Assert.True(MassiveGainOrLossRule.IsAuction(new TimeSpan(9, 25, 0)));
            Assert.False(MassiveGainOrLossRule.IsCounted(new TimeSpan(12, 0, 0)));
        }

        [Fact]
        public void TheRecordKeepsOneCountAMinuteAndTheLastTwentyDays()
        {
            var record = new MassiveGainOrLossRecord();
            record.Add(new DateTime(2026, 11, 1, 14, 59, 0), 1, 1);
            for (int day = 1; day <= 20; day++)
            {
                record.Add(new DateTime(2026, 12, day, 14, 59, 0), 30 + day, 5);
            }
            record.Add(new DateTime(2026, 12, 21, 9, 31, 0), 40, 8);
            record.Add(new DateTime(2026, 12, 21, 9, 31, 30), 42, 9);
            record.Add(new DateTime(2026, 12, 21, 9, 20, 0), 12, 3);

            Assert.Equal(MassiveGainOrLossRecord.DayCount, record.Days.Count);
            Assert.Equal("2026-12-02", record.Days.Keys.First());
            Assert.Equal(new[] { ("09:20", 12, 3), ("09:31", 42, 9) }, record.Latest.Select(p => (p.Time, p.Gain, p.Loss)));
            Assert.Equal(50, record.Previous.Single().Gain);
        }
    }
}
