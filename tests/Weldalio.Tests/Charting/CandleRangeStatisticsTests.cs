using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The candle chart's interval statistics (IntervalStatisticsFunction): what a marked candle range counts.
    /// </summary>
    public class CandleRangeStatisticsTests
    {
        private static Dictionary<Field, FieldValue> Candle(double open, double close, double high, double low, double volume) => new Dictionary<Field, FieldValue>
        {
            [QuoteFields.open] = new FieldValue(open),
            [QuoteFields.close] = new FieldValue(close),
            [QuoteFields.high] = new FieldValue(high),
            [QuoteFields.low] = new FieldValue(low),
            [QuoteFields.transaction_volume] = new FieldValue(volume),
            [QuoteFields.transaction_amount] = new FieldValue(volume * 10),
        };

        [Fact]
        public void ARangeCountsFromThePreviousCloseToItsLastClose()
        {
            var candles = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                [new DateTime(2024, 3, 1)] = Candle(9, 10, 10.5, 8.5, 100),
                [new DateTime(2024, 3, 4)] = Candle(10, 11, 12, 9.5, 200),
                [new DateTime(2024, 3, 5)] = Candle(11, 10.5, 11.5, 10, 300),
                [new DateTime(2024, 3, 6)] = Candle(10.5, 10.5, 10.8, 10.2, 400),
            };
            var data = CandleRangeStatistics.Count(candles, 1, 3);
            Assert.Equal(3, data.count);
            Assert.Equal(10, data.start_price);          // the close before the range
            Assert.Equal(new DateTime(2024, 3, 1), data.pre_timer);
            Assert.Equal(10.5, data.end_price);
            Assert.Equal(0.5, data.rise_amount, 9);
            Assert.Equal(5, data.rise_percentage, 9);
            Assert.Equal(12, data.hight);
            Assert.Equal(9.5, data.low);
            Assert.Equal(25, data.amplitude, 9);          // (12 - 9.5) / 10
            Assert.Equal(900, data.volume);
            Assert.Equal(10, data.average, 9);
            Assert.Equal((1.0, 1.0, 1.0), (data.rise_count, data.fall_count, data.no_change_count));

            // A range that starts the data takes the first candle's open as its base.
            Assert.Equal(9, CandleRangeStatistics.Count(candles, 0, 0).start_price);
        }
    }
}
