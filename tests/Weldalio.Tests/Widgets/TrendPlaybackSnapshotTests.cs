using System;
using System.Collections.Generic;
using Weldalio.Context.Misc;
using Weldalio.Core;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// What the trend playback shows at its play time: the day's last detail at or before it.
    /// </summary>
    public class TrendPlaybackSnapshotTests
    {
        private static TradeHistroyDataItem Detail(DateTime time, double latest)
        {
            var item = new TradeHistroyDataItem { date_time = time };
            item.values[QuoteFields.latest] = new FieldValue(latest);
            return item;
        }

        [Fact]
        public void The_play_time_shows_the_last_detail_not_after_it_and_nothing_before_the_first()
        {
            var day = new DateTime(2024, 3, 1);
            var data = new List<TradeHistroyDataItem>
            {
                Detail(day.AddHours(9.5), 10.0),
                Detail(day.AddHours(9.5).AddMinutes(1), 10.2),
                Detail(day.AddHours(13), 10.4),
            };

            Assert.Null(TrendPlaybackSnapshot.At(data, day.AddHours(9)));
            Assert.Same(data[0], TrendPlaybackSnapshot.At(data, day.AddHours(9.5).AddSeconds(59)));
            Assert.Same(data[1], TrendPlaybackSnapshot.At(data, day.AddHours(12)));
            Assert.Same(data[2], TrendPlaybackSnapshot.At(data, day.AddHours(15)));
            Assert.Equal(new FieldValue(10.2).ToString(), TrendPlaybackSnapshot.Text(data[1], QuoteFields.latest));
            Assert.Equal("--", TrendPlaybackSnapshot.Text(data[1], QuoteFields.bid_price_1));
            Assert.Equal("--", TrendPlaybackSnapshot.Text(null, QuoteFields.latest));
        }
    }
}
