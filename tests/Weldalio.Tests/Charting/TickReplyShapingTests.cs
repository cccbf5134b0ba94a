using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The tick rows of a quote reply, shaped into the trade-history reply that the tick-detail
    /// panes cache (TrendDetailsDataCache.FromTickReplyData).
    /// </summary>
    public class TickReplyShapingTests
    {
        [Fact]
        public void TickRowsTakeTheServerTimeAndRowsWithoutATimeAreDropped()
        {
            var sec = new Security(Markets.ShanghaiStockA, "600000");
            var utc = new DateTimeOffset(2024, 3, 1, 1, 30, 0, TimeSpan.Zero);
            var rows = new List<IDictionary<QuoteField, object>>
            {
                // an offset time is read as UTC first, whatever offset it carries
                new Dictionary<QuoteField, object> { { QuoteFields.date_time, utc.ToOffset(TimeSpan.FromHours(8)) }, { QuoteFields.latest, 10.5 } },
                new Dictionary<QuoteField, object> { { QuoteFields.latest, 10.6 } },
                null,
                new Dictionary<QuoteField, object> { { QuoteFields.date_time, new DateTime(2024, 3, 1, 1, 31, 0) }, { QuoteFields.latest, 10.7 } },
            };

            var reply = TrendDetailsDataCache.FromTickReplyData(sec, rows);

            Assert.Equal(sec, reply.Code);
            Assert.Equal(2, reply.data.Count);
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), reply.data[0].date_time);
            Assert.Equal(10.5, reply.data[0].values[QuoteFields.latest].ValueAsDouble());
            Assert.Equal(new DateTime(2024, 3, 1, 9, 31, 0), reply.data[1].date_time);
            Assert.Equal(10.7, reply.data[1].values[QuoteFields.latest].ValueAsDouble());

            var none = TrendDetailsDataCache.FromTickReplyData(sec, null);
            Assert.Empty(none.data);
            Assert.Equal(sec, none.Code);
        }
    }
}
