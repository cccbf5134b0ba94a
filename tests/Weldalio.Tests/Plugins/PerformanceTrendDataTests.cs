using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>The performance-trend pane's line: its metric's field read from the daily candle rows.</summary>
    [Collection("Plugins")]
    public class PerformanceTrendDataTests
    {
        private static Dictionary<Field, FieldValue> Day(long date, double pe, double growth) => new Dictionary<Field, FieldValue>
        {
            [QuoteFields.date_time] = new FieldValue(date),
            [QuoteField.static_price_earnings] = new FieldValue(pe),
            [QuoteField.JLRZZL] = new FieldValue(growth),
        };

        [Fact]
        public void The_metric_picks_its_field_and_days_without_a_value_are_left_out()
        {
            var rows = new[] { Day(20240102, 12.5, 3), Day(20240103, double.NaN, 4), Day(20240104, 13, double.PositiveInfinity) };

            var pe = PerformanceTrendData.Points(rows, PerformanceTrendMetric.SYL);
            var growth = PerformanceTrendData.Points(rows, PerformanceTrendMetric.JLRGRTB);

            Assert.Equal(new[] { 12.5, 13 }, pe.Select(p => p.Value));
            Assert.Equal(new[] { new DateTime(2024, 1, 2), new DateTime(2024, 1, 4) }, pe.Select(p => p.Key));
            Assert.Equal(new[] { 3.0, 4.0 }, growth.Select(p => p.Value));
            Assert.Empty(PerformanceTrendData.Points(rows, PerformanceTrendMetric.HBJZ));
        }
    }
}
