using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The chart's data export (DataExportWidget's K-line tab, CandleDataExportControl): the lines it
    /// writes for the candles of the chosen range.
    /// </summary>
    public class CandleDataExportTests
    {
        private static Dictionary<Field, FieldValue> Candle(double open, double close) => new Dictionary<Field, FieldValue>
        {
            [QuoteFields.open] = new FieldValue(open),
            [QuoteFields.high] = new FieldValue(Math.Max(open, close)),
            [QuoteFields.low] = new FieldValue(Math.Min(open, close)),
            [QuoteFields.close] = new FieldValue(close),
            [QuoteFields.transaction_volume] = new FieldValue(1200.0),
        };

        [Fact]
        public void Only_the_range_is_written_in_date_order_with_missing_values_empty()
        {
            var rows = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                [new DateTime(2024, 1, 2)] = Candle(10, 10.5),
                [new DateTime(2024, 1, 3)] = Candle(10.5, 10.25),
                [new DateTime(2024, 1, 4, 10, 30, 0)] = Candle(10.25, 11),
                [new DateTime(2024, 1, 5)] = Candle(11, 12),
            };

            var lines = CandleDataExport.ToLines(rows, new DateTime(2024, 1, 3), new DateTime(2024, 1, 4, 23, 59, 59), ",", text => text);

            Assert.Equal(new[]
            {
                "时间,开盘,最高,最低,收盘,成交量,成交额",
                "2024-01-03,10.5,10.5,10.25,10.25,1200,",
                "2024-01-04 10:30,10.25,11,10.25,11,1200,",
            }, lines);
        }
    }
}
