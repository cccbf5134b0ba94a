using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Widgets.ChartCore;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Turns trade sessions into the x axis of a ChartCore trend, and rows of quote fields (the option
    /// indicators' rows) into its data.
    /// </summary>
    public static class OpsDataConverter
    {
        /// <summary>
        /// Every minute of the sessions, each from its start to its stop inclusive, as local Unix
        /// seconds in ascending order (a minute two sessions share comes once), and the index of
        /// each session's first minute and of the last minute, where the axis puts its ticks.
        /// </summary>
        public static (List<double> times, List<int> indices) GetXAxis(TradeTimeSpanCollection tradeTime)
        {
            var minutes = new SortedSet<DateTime>();
            var starts = new List<DateTime>();
            foreach (TradeTimeSpan span in tradeTime ?? new TradeTimeSpanCollection())
            {
                starts.Add(span.start);
                for (DateTime minute = span.start; minute <= span.stop; minute = minute.AddMinutes(1))
                {
                    minutes.Add(minute);
                }
            }
            List<DateTime> ordered = minutes.ToList();
            var indices = starts.Select(start => ordered.IndexOf(start)).Where(i => i >= 0).ToList();
            if (ordered.Count > 0)
            {
                indices.Add(ordered.Count - 1);
            }
            var times = ordered.Select(minute => (double)WeldalioHelper.DateTimeToLocalUnixTimeStamp(minute)).ToList();
            return (times, indices.Distinct().OrderBy(i => i).ToList());
        }

        /// <summary>
        /// Rows as a line chart: the x values are each row's time field (Unix milliseconds, the chart's
        /// x unit), rows in time order; one series for each other field. A row without the time is
        /// left out; a missing value is a gap (NaN).
        /// </summary>
        public static ChartData ConvertToChartData(List<Dictionary<Field, FieldValue>> rows, Field timeField)
        {
            var timed = rows.Where(row => row.ContainsKey(timeField)).OrderBy(row => row[timeField].ValueAsInt64()).ToList();
            return ToChartData(timed.Select(row => (double)row[timeField].ValueAsInt64()).ToList(), timed, timeField);
        }

        /// <summary>
        /// Today's rows on the session axis (GetXAxis's minutes in Unix milliseconds): each minute takes
        /// the row whose date_time falls in it; a minute without a row is a gap (NaN).
        /// </summary>
        public static ChartData ConvertTrendToChartData(List<Dictionary<Field, FieldValue>> rows, List<double> timeListMs)
        {
            var byMinute = new Dictionary<double, Dictionary<Field, FieldValue>>();
            foreach (var row in rows)
            {
                if (row.TryGetValue(QuoteFields.date_time, out FieldValue time))
                {
                    byMinute[Math.Floor(time.ValueAsInt64() / 60000d) * 60000] = row;
                }
            }
            var aligned = timeListMs.Select(minute => byMinute.TryGetValue(minute, out var row)
                ? row : new Dictionary<Field, FieldValue>()).ToList();
            return ToChartData(timeListMs, aligned, QuoteFields.date_time);
        }

        private static ChartData ToChartData(List<double> xValues, List<Dictionary<Field, FieldValue>> rows, Field timeField)
        {
            var data = new ChartData { XValues = xValues };
            foreach (Field field in rows.SelectMany(row => row.Keys).Where(field => !field.Equals(timeField)).Distinct())
            {
                data.Series.Add(new DataSeries
                {
                    Name = field.DisplayName,
                    Values = rows.Select(row => row.TryGetValue(field, out FieldValue value) && value.TryValueAsDouble(out double number)
                        ? number : double.NaN).ToList()
                });
            }
            return data;
        }
    }
}
