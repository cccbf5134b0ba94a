using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// An overlaid security's candles on the candle pane, scaled to the shown security's close
    /// (CandleDataHandler.ScaleOverlapCandles).
    /// </summary>
    public class CandleOverlapScaleTests
    {
        private static Dictionary<Field, FieldValue> Row(double close) => new Dictionary<Field, FieldValue>
        {
            { QuoteFields.open, new FieldValue(close) }, { QuoteFields.high, new FieldValue(close + 1) },
            { QuoteFields.low, new FieldValue(close - 1) }, { QuoteFields.close, new FieldValue(close) }
        };

        [Fact]
        public void OverlaidCandlesStartAtTheShownCloseOnTheFirstDayBothHold()
        {
            DateTime d1 = new DateTime(2024, 3, 4), d2 = new DateTime(2024, 3, 5), d3 = new DateTime(2024, 3, 6);
            var shown = new List<CandlePoint>
            {
                new CandlePoint(d1, 11, 9, 10, 10, 0), new CandlePoint(d2, 21, 19, 20, 20, 0), new CandlePoint(d3, 23, 21, 22, 22, 0)
            };
            var overlaid = new Dictionary<DateTime, Dictionary<Field, FieldValue>> { { d2, Row(5) }, { d3, Row(6) } };

            var scaled = CandleDataHandler.ScaleOverlapCandles(shown, overlaid);

            Assert.Equal(new[] { d2, d3 }, scaled.Select(c => c.date_time));
            Assert.Equal(20, scaled[0].close);
            Assert.Equal(24, scaled[1].close);
            Assert.Equal(28, scaled[1].high);
            Assert.Empty(CandleDataHandler.ScaleOverlapCandles(shown, new Dictionary<DateTime, Dictionary<Field, FieldValue>>()));
        }
    }
}
