using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// A candle reply's rows put into the candle chart's K-line cache and read back as candles
    /// (CandleDataHandler.MergeCandleRows, ToCandlePoint).
    /// </summary>
    public class CandleReplyCacheTests
    {
        private sealed class Reply : ICandleReplyData
        {
            public bool IsBad => false;
            public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();
            public IDictionary<DateTime, IDictionary<QuoteField, object>> TimeToDictionary { get; } = new Dictionary<DateTime, IDictionary<QuoteField, object>>();
            public IList<IDictionary<QuoteField, object>> Data { get; } = new List<IDictionary<QuoteField, object>>();
            public IDictionary<QuoteField, object> DataEx { get; } = new Dictionary<QuoteField, object>();
            public Security Security { get; } = new Security(Markets.ShanghaiStockA, "600000");
        }

        private static Dictionary<QuoteField, object> Row(DateTime time, double open, double high, double low, double close) =>
            new Dictionary<QuoteField, object>
            {
                { QuoteFields.date_time, time }, { QuoteFields.open, open }, { QuoteFields.high, high },
                { QuoteFields.low, low }, { QuoteFields.close, close }, { QuoteFields.transaction_volume, 1000.0 }
            };

        [Fact]
        public void RowsAreCachedInDateOrderAndARepeatedDayReplacesItsCandle()
        {
            var cache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            var newer = new Reply();
            newer.Data.Add(Row(new DateTime(2024, 3, 5), 10.2, 10.8, 10.1, 10.5));
            newer.Data.Add(Row(new DateTime(2024, 3, 4), 10.0, 10.3, 9.9, 10.2));
            newer.Data.Add(new Dictionary<QuoteField, object> { { QuoteFields.close, 9.0 } });

            Assert.Equal(2, CandleDataHandler.MergeCandleRows(cache, newer));

            var older = new Reply();
            older.TimeToDictionary[new DateTime(2024, 3, 1)] = Row(new DateTime(2024, 3, 1), 9.5, 10.0, 9.4, 9.9);
            older.TimeToDictionary[new DateTime(2024, 3, 4)] = Row(new DateTime(2024, 3, 4), 10.0, 10.4, 9.9, 10.3);

            Assert.Equal(1, CandleDataHandler.MergeCandleRows(cache, older));
            Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) }, cache.Keys);

            var candle = CandleDataHandler.ToCandlePoint(new DateTime(2024, 3, 4), cache[new DateTime(2024, 3, 4)]);
            Assert.Equal(10.0, candle.open);
            Assert.Equal(10.4, candle.high);
            Assert.Equal(9.9, candle.low);
            Assert.Equal(10.3, candle.close);
            Assert.Equal(1000.0, candle.transaction);

            var noClose = new Dictionary<Field, FieldValue> { { QuoteFields.open, new FieldValue(1.0) } };
            Assert.Null(CandleDataHandler.ToCandlePoint(DateTime.Today, noClose));
        }

        [Fact]
        public void AFullQueueEmptiedOneSecurityAtATimeTakesANewSecurity()
        {
            var queue = new CandleQueue();
            var rows = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>
            {
                { new DateTime(2024, 3, 5), new Dictionary<Field, FieldValue> { { QuoteFields.close, new FieldValue(10.5) } } }
            };
            var securities = new List<Security>();
            for (int i = 0; i < 30; i++)
            {
                securities.Add(new Security(Markets.ShanghaiStockA, (600000 + i).ToString()));
                queue.SetCacheData(securities[i], rows);
            }
            foreach (var security in securities)
            {
                queue.ClearCacheData(security);
            }

            var next = new Security(Markets.ShenzhenStockA, "000001");
            queue.SetCacheData(next, rows);

            Assert.Single(queue.GetCacheData(next));
        }
    }
}
