using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using module;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 021's Hong Kong seats: a side's flat broker queue is cut at its "+Ns" spread markers into
    /// numbered groups, which go to the widget's list of that side.
    /// </summary>
    public class HkSeatsGroupingTests
    {
        class SeatsTarget : ISetHKIteams
        {
            public ObservableCollection<HKSeatsItem> MRIteams { get; set; }
            public ObservableCollection<HKSeatsItem> MCIteams { get; set; }
            public List<string> IndexList { get; set; }
        }

        [Fact]
        public void QueueIsCutAtItsMarkersIntoNumberedGroupsOfItsSide()
        {
            var target = new SeatsTarget();
            new HkSeatsHelper(new List<string> { "+1s", "1234", "5678", " ", "+2s", "9012" }, TradingType.Sell, target);

            Assert.Null(target.MRIteams);
            Assert.Equal(new[] { "1", "2" }, target.IndexList);
            Assert.Equal(new[] { "1", "2" }, target.MCIteams.Select(g => g.Index));
            Assert.Equal(new[] { "1234", "5678" }, target.MCIteams[0].ListCode);
            Assert.Equal(new[] { "9012" }, target.MCIteams[1].ListCode);
        }

        [Fact]
        public void AnEmptySpreadLevelLeavesTheNextMarkerToNumberItsGroup()
        {
            var target = new SeatsTarget();
            new HkSeatsHelper(new List<string> { "+1s", "+2s", "1234", "+3s", "5678" }, TradingType.Buy, target);

            Assert.Equal(new[] { "2", "3" }, target.MRIteams.Select(g => g.Index));
            Assert.Equal(new[] { "1234" }, target.MRIteams[0].ListCode);
        }
    }
}
