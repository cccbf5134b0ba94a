using System;
using Weldalio.Widgets.Analysis.Piplines;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The option charts' discrete time axis (XAxisDateTimeDiscretePipeline): a split or break is an
    /// offset on the series' day unless it names a fixed time.
    /// </summary>
    public class DiscreteTimeOffsetTests
    {
        [Fact]
        public void OffsetsResolveOnTheDayAndFixedTimesWin()
        {
            var day = new DateTime(2026, 12, 11);
            Assert.Equal(day.AddHours(13).AddMinutes(30).AddSeconds(5),
                new DiscreteTimeOffsetModel(13, 30, 5).GetTime(day).Result);
            var fixedTime = new DateTime(2026, 12, 10, 21, 0, 0);
            Assert.Equal(fixedTime, new DiscreteTimeOffsetModel(fixedTime).GetTime(day).Result);

        }
    }
}
