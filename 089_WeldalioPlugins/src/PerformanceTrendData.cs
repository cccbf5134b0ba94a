using System;
using System.Collections.Generic;
using System.Globalization;
using Weldalio.Core;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The performance-trend pane's data: the quote field of each figure, and the trend read from the daily candles'
    /// rows of a candle reply (date and value of each day whose value is given).
    /// </summary>
    public static class PerformanceTrendData
    {
        /// <summary>The daily candles a pane requests: one trading year.</summary>
        public const int DayCount = 250;

        public static QuoteField FieldOf(PerformanceTrendMetric metric)
        {
            switch (metric)
            {
                case PerformanceTrendMetric.HBJZ:
                    return QuoteField.SJL;
                case PerformanceTrendMetric.JLRGRTB:
                    return QuoteField.JLRZZL;
                default:
                    return QuoteField.static_price_earnings;
            }
        }

        /// <summary>
        /// Rows without the figure, with a bad or non-finite value or an unreadable date are left out, so the line
        /// joins the days that have the figure.
        /// </summary>
        public static List<KeyValuePair<DateTime, double>> Points(IEnumerable<Dictionary<Field, FieldValue>> rows, PerformanceTrendMetric metric)
        {
            var field = FieldOf(metric);
            var points = new List<KeyValuePair<DateTime, double>>();
            foreach (var row in rows)
            {
                if (!row.TryGetValue(field, out var value) || value.IsBad
                    || !row.TryGetValue(QuoteFields.date_time, out var date)
                    || !DateTime.TryParseExact(date.ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                {
                    continue;
                }
                var number = value.ValueAsDouble();
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    continue;
                }
                points.Add(new KeyValuePair<DateTime, double>(day, number));
            }
            return points;
        }
    }
}
