using System;
using System.Linq;
using Weldalio.DataVisualization.Component;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The candle chart's gaps (CapControl): which gaps stay open and how many the gap menu's count shows.
    /// </summary>
    public class CandleGapTests
    {
        private static (DateTime, double, double) Bar(int day, double high, double low) => (new DateTime(2024, 1, day), high, low);

        [Fact]
        public void FilledGapsDropAndTheLatestOpenOnesAreKept()
        {
            var bars = new[]
            {
                Bar(1, 10, 9),
                Bar(2, 12, 11),   // up gap 10..11
                Bar(3, 8, 7),     // fills it (low 7 <= 10); down gap 8..11
                Bar(4, 8.5, 7.5), // no gap; the down gap stays (high 8.5 < 11)
                Bar(5, 15, 14),   // fills the down gap (high 15 >= 11); up gap 8.5..14
                Bar(6, 14.5, 10), // the up gap stays (low 10 > 8.5)
                Bar(7, 20, 19),   // up gap 14.5..19
            };
            var open = CandleGaps.OpenGaps(bars, 5);
            Assert.Equal(new[] { 5, 7 }, open.Select(g => g.Time.Day));
            Assert.True(open[0].IsUp);
            Assert.Equal(14, open[0].Top);
            Assert.Equal(8.5, open[0].Bottom);

            // Before day 5 the down gap of day 3 is open.
            var down = Assert.Single(CandleGaps.OpenGaps(bars.Take(4), 5));
            Assert.False(down.IsUp);
            Assert.Equal(11, down.Top);
            Assert.Equal(8, down.Bottom);

            // The count keeps the latest gaps; none is shown for GapType.None (0).
            Assert.Equal(new[] { 7 }, CandleGaps.OpenGaps(bars, 1).Select(g => g.Time.Day));
            Assert.Empty(CandleGaps.OpenGaps(bars, 0));
        }
    }
}
