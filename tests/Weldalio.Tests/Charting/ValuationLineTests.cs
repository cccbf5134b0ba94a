using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The ETF valuation line's points (RealTimeValuationLine): minutes without a valuation drop, the auction's
    /// minutes drop while it is on, and a push lands on its minute.
    /// </summary>
    public class ValuationLineTests
    {
        private static TrendReplyDataItem Minute(int hour, int minute, double? value) => new TrendReplyDataItem(
            new DateTime(2024, 5, 6, hour, minute, 0),
            value == null ? new Dictionary<QuoteField, FieldValue>() : new Dictionary<QuoteField, FieldValue> { [QuoteFields.YJLX] = new FieldValue(value.Value) });

        [Fact]
        public void PointsSkipMissingValuesAndTheAuctionAndPushesLandOnTheirMinute()
        {
            var items = new List<TrendReplyDataItem> { Minute(14, 56, 1.25), Minute(14, 55, 1.2), Minute(14, 57, 0), Minute(14, 58, null), Minute(14, 59, 1.3) };

            var all = ValuationLinePoints.From(items, false, default);
            Assert.Equal(new[] { 1.2, 1.25, 1.3 }, all.Points.Select(p => p.Value));

            var closing = ValuationLinePoints.From(items, true, new DateTime(2024, 5, 6, 14, 57, 0));
            Assert.Equal(new[] { 55, 56 }, closing.Points.Select(p => p.DateTime.Minute));

            ValuationLinePoints.Merge(items, new DateTime(2024, 5, 6, 14, 59, 40), new Dictionary<QuoteField, FieldValue> { [QuoteFields.YJLX] = new FieldValue(1.35) });
            ValuationLinePoints.Merge(items, new DateTime(2024, 5, 6, 15, 0, 5), new Dictionary<QuoteField, FieldValue> { [QuoteFields.YJLX] = new FieldValue(1.4) });
            ValuationLinePoints.Merge(items, new DateTime(2024, 5, 6, 15, 1, 0), new Dictionary<QuoteField, FieldValue>());
            Assert.Equal(new[] { 1.2, 1.25, 1.35, 1.4 }, ValuationLinePoints.From(items, false, default).Points.Select(p => p.Value));
        }
    }
}
