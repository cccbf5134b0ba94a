using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk.DataApi;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// A block's candles from the range calculator's reply (CandleBlockHandler.Cache over CalculatorApi's column names).
    /// </summary>
    public class BlockRangeCandleTests
    {
        private static long Ms(DateTime t) => new DateTimeOffset(t).ToUnixTimeMilliseconds();

        [Fact]
        public void RowsBecomeBarsByLocalTimeWithThePreviousRowsCloseMergedIntoTheCache()
        {
            DateTime d1 = new DateTime(2024, 3, 4, 15, 0, 0), d2 = new DateTime(2024, 3, 5, 15, 0, 0);
            var model = new RangeResponseModel();
            model.Data.CalResult.CalItemList = new List<string>
            {
                CalculatorApi.ToRequestField(QuoteFields.date_time), CalculatorApi.ToRequestField(QuoteFields.close), "index_zdf", "no_such_field"
            };
            model.Data.CalResult.DataList = new List<object[]>
            {
                new object[] { Ms(d1), 10.0, 1.5, "x" },
                new object[] { Ms(d2), 11.0, 10.0, "y" },
            };
            var cache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                { d2, new Dictionary<Field, FieldValue> { { QuoteFields.open, new FieldValue(500.0) } } }
            };

            CandleBlockHandler.Cache(model, cache);

            Assert.Equal(new[] { d1, d2 }, cache.Keys);
            Assert.False(cache[d1].ContainsKey(QuoteFields.prev_close));
            Assert.Equal(10.0, cache[d2][QuoteFields.prev_close].ValueAsDouble());
            Assert.Equal(11.0, cache[d2][QuoteFields.close].ValueAsDouble());
            Assert.Equal(10.0, cache[d2][QuoteFields.rise_percentage].ValueAsDouble());
            Assert.Equal(500.0, cache[d2][QuoteFields.open].ValueAsDouble());
        }
    }
}
