using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The super-trade view's pushed trade details merged into the shown day's trend rows
    /// (TrendDataHandler.MergeDetailRows, which CachedRealTimePushData runs).
    /// </summary>
    public class SuperTradeDetailPushTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 5);

        private static TradeHistroyDataItem Row(int minute, double latest) => new TradeHistroyDataItem
        {
            date_time = Day.AddHours(9.5).AddMinutes(minute),
            values = new Dictionary<Field, FieldValue> { { QuoteFields.latest, new FieldValue(latest) } }
        };

        [Fact]
        public void APushReplacesItsTimeAndInsertsNewTimesInOrder()
        {
            var cached = new List<TrendReplyDataItem>
            {
                new TrendReplyDataItem(Day.AddHours(9.5), new Dictionary<QuoteField, FieldValue> { { QuoteFields.latest, new FieldValue(10.0) } }),
                new TrendReplyDataItem(Day.AddHours(9.5).AddMinutes(2), new Dictionary<QuoteField, FieldValue> { { QuoteFields.latest, new FieldValue(10.2) } }),
            };

            TrendDataHandler.MergeDetailRows(cached, new[] { Row(2, 10.3), Row(3, 10.4), Row(1, 10.1) });

            Assert.Equal(new[] { 0, 1, 2, 3 }, cached.Select(it => (int)(it.date_time - Day.AddHours(9.5)).TotalMinutes));
            Assert.Equal(new[] { 10.0, 10.1, 10.3, 10.4 }, cached.Select(it => it.field_values[QuoteFields.latest].ValueAsDouble()));
            Assert.False(cached[0].is_push_item);
            Assert.All(cached.Skip(1), it => Assert.True(it.is_push_item));
        }
    }
}
