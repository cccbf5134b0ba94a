using System;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>The daily candle's trade marks (063 CandleBuySellMarkFunction): which candle a mark stands on.</summary>
    public class CandleBSMarksTests
    {
        [Fact]
        public void MarksStandOnTheCandleOfTheirTradeDay()
        {
            var shown = new Security("USHA600000");
            var other = new Security("USZA000001");
            var candles = new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) };
            var first = new BSMarkModel { Security = shown, ExactTime = new DateTime(2024, 3, 4), BSMarkType = BSMarkType.OpenLong };
            var marks = new[]
            {
                first,
                new BSMarkModel { Security = shown, ExactTime = new DateTime(2024, 3, 4), BSMarkType = BSMarkType.CloseLong },
                new BSMarkModel { Security = other, ExactTime = new DateTime(2024, 3, 5) },
                new BSMarkModel { Security = shown, ExactTime = new DateTime(2024, 3, 2) },
            };

            var matched = CandleBSMarks.MatchToCandles(candles, marks, shown);

            // the day's first mark, on its candle; another security's mark and a day with no candle shown: none
            Assert.Single(matched);
            Assert.Same(first, matched[new DateTime(2024, 3, 4)]);
        }
    }
}
