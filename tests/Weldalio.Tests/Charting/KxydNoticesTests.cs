using System;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The candle chart's abnormal-move labels (KxydSeriesLabel): one notice a day, the first of the day, titled ones only.
    /// </summary>
    public class KxydNoticesTests
    {
        private static InfoReplyDataItem Notice(int day, int hour, string title) =>
            new InfoReplyDataItem { time = new DateTime(2024, 4, day, hour, 0, 0), title = title, url = "u" + day + hour };

        [Fact]
        public void EachDayKeepsItsFirstTitledNotice()
        {
            var days = KxydNotices.ByDay(new[] { Notice(9, 18, "late"), Notice(8, 9, ""), Notice(8, 15, "report"), Notice(9, 8, "early") });

            Assert.Equal(new[] { 8, 9 }, days.Keys.Select(d => d.Day));
            Assert.Equal("report", days[new DateTime(2024, 4, 8)].titile);
            Assert.Equal("late", days[new DateTime(2024, 4, 9)].titile);
            Assert.Equal("u918", days[new DateTime(2024, 4, 9)].url);
        }
    }
}
