using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The implied-volatility chart's data (108 ImpliedVolatilityChartWidget): today's indicator rows laid on
    /// the session minutes, history rows in time order.
    /// </summary>
    public class ImpliedVolatilityChartDataTests
    {
        [Fact]
        public void TrendRowsFillTheirSessionMinutesAndHistoryRowsAreOrdered()
        {
            var day = DateTime.Today;
            var sessions = new TradeTimeSpanCollection
            {
                new TradeTimeSpan(day.AddHours(9.5), day.AddHours(9.5).AddMinutes(2)),
                new TradeTimeSpan(day.AddHours(13), day.AddHours(13).AddMinutes(1)),
            };
            var (times, indices) = OpsDataConverter.GetXAxis(sessions);
            var timesMs = times.Select(t => t * 1000).ToList();
            Dictionary<Field, FieldValue> Row(DateTime at, double iv) => new Dictionary<Field, FieldValue>
            {
                [QuoteFields.date_time] = new FieldValue(WeldalioHelper.DateTimeToLocalUnixTimeStamp(at) * 1000),
                [QuoteFields.ImpliedVolatilityField] = new FieldValue(iv),
            };
            var rows = new List<Dictionary<Field, FieldValue>>
            {
                Row(day.AddHours(13).AddMinutes(1), 0.3),
                Row(day.AddHours(9.5).AddMinutes(1).AddSeconds(20), 0.25),
                new Dictionary<Field, FieldValue> { [QuoteFields.ImpliedVolatilityField] = new FieldValue(9.0) },
            };

            var trend = OpsDataConverter.ConvertTrendToChartData(rows, timesMs);
            Assert.Equal(new[] { 0, 3, 4 }, indices);
            Assert.Equal(timesMs, trend.XValues);
            var values = Assert.Single(trend.Series).Values;
            Assert.Equal(new[] { double.NaN, 0.25, double.NaN, double.NaN, 0.3 }, values);

            var history = OpsDataConverter.ConvertToChartData(rows, QuoteFields.date_time);
            Assert.Equal(2, history.XValues.Count);
            Assert.True(history.XValues[0] < history.XValues[1]);
            Assert.Equal(new[] { 0.25, 0.3 }, Assert.Single(history.Series).Values);
        }
    }
}
