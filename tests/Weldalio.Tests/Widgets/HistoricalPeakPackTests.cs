using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Widgets.SeriesPacks;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The historical peak chart's pack (108 HistoricalPeakPack): each day's highest close up to that
    /// day, in date order whatever order the closes come in.
    /// </summary>
    public class HistoricalPeakPackTests
    {
        [Fact]
        public void EachDayHoldsTheHighestCloseUpToIt()
        {
            var closes = new Dictionary<DateTime, double>
            {
                [new DateTime(2024, 3, 4)] = 12,
                [new DateTime(2024, 3, 1)] = 10,
                [new DateTime(2024, 3, 5)] = 11,
                [new DateTime(2024, 3, 6)] = 13,
            };

            var peaks = HistoricalPeakPack.RunningPeak(closes);

            Assert.Equal(new[] { 10.0, 12, 12, 13 }, peaks.OrderBy(p => p.Key).Select(p => p.Value).ToArray());
        }
    }
}
