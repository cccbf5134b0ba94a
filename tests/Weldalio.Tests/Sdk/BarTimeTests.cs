using System;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The bar times that candle replies are aligned to (CommonHelpers.CalcDateTime, the candle packs).</summary>
    public class BarTimeTests
    {
        [Fact]
        public void TimesAreAlignedToTheirBars()
        {
            var t = new DateTime(2024, 3, 1, 10, 7, 30);
            Assert.Equal(new DateTime(2024, 3, 1, 10, 5, 0), converter.calc_base_time(null, Periods.five_min, t));
            Assert.Equal(new DateTime(2024, 3, 1), converter.calc_base_time(null, Periods.day, t));
            Assert.Equal(5, converter.GetMinutes(Periods.five_min));

            var previous = new DateTime(2024, 3, 1, 10, 5, 0);
            Assert.Equal(new DateTime(2024, 3, 1, 10, 10, 0), converter.GetNextRoundMinuteTime(null, previous, 5));
            Assert.Equal(new DateTime(2024, 3, 1, 10, 10, 0), converter.GetNextRoundMinuteTime(null, t, previous, 5));
            var onTime = new DateTime(2024, 3, 1, 10, 10, 0);
            Assert.Equal(onTime, converter.GetNextRoundMinuteTime(null, onTime, previous, 5));
        }
    }
}
