using System.Linq;
using Weldalio.CompositeControl.WatchAssist;
using Xunit;

namespace Weldalio.Tests.Controls
{
    public class WatchAssistRequestTimeLineTests
    {
        [Fact]
        public void AnEarlierEndCutsTheNewestRangesBackAndDropsThoseLeftEmpty()
        {
            var line = new WatchAssistRequestTimeLine();
            line.RequestTimeRangeList.Add(new RequestTimeRange { StartTime = 100, EndTime = 200 });
            line.RequestTimeRangeList.Add(new RequestTimeRange { StartTime = 300, EndTime = 400 });

            line.ChangeRequestTime(350);   // only the newest range reaches past 350
            Assert.Equal(new[] { (100L, 200L), (300L, 350L) }, line.RequestTimeRangeList.Select(r => (r.StartTime, r.EndTime)));

            line.ChangeRequestTime(250);   // the newest range would hold no time: removed; the older one ends before
            Assert.Equal(new[] { (100L, 200L) }, line.RequestTimeRangeList.Select(r => (r.StartTime, r.EndTime)));

            line.ChangeRequestTime(100);   // an end at the start removes the range too
            Assert.Empty(line.RequestTimeRangeList);
            line.ChangeRequestTime(50);    // an empty line stays empty
            Assert.Empty(line.RequestTimeRangeList);
        }
    }
}
