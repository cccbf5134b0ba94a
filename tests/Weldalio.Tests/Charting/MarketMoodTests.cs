using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The market-mood pane's value of each shown day from the index's day rows
    /// (CandleSCQXHandler.MoodByDay).
    /// </summary>
    public class MarketMoodTests
    {
        private static Dictionary<Field, FieldValue> Row(double rise, double fall) => new Dictionary<Field, FieldValue>
        {
            { QuoteFields.rise_count, new FieldValue(rise) }, { QuoteFields.fall_count, new FieldValue(fall) }
        };

        [Fact]
        public void MoodIsTheRisingShareOfShownDaysWithCounts()
        {
            DateTime d1 = new DateTime(2024, 3, 4), d2 = new DateTime(2024, 3, 5), d3 = new DateTime(2024, 3, 6), d4 = new DateTime(2024, 3, 7);
            var rows = new Dictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                { d1, Row(3000, 1000) }, { d2, Row(0, 0) },
                { d3, new Dictionary<Field, FieldValue> { { QuoteFields.rise_count, new FieldValue(5.0) } } },
                { d4, Row(1000, 3000) }
            };

            var mood = CandleSCQXHandler.MoodByDay(rows, new[] { d1, d2, d3, new DateTime(2024, 3, 8) });

            Assert.Equal(new[] { d1 }, mood.Keys);
            Assert.Equal(75.0, mood[d1]);
        }
    }
}
