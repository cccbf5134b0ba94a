using System.Collections.Generic;
using System.Windows;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The section layouts that part 108's chart axes and grid lines are cut by (Misc), their
    /// pixel snapping, the candle zoom lock that the quotation page keeps between charts, and the packed
    /// times drawn lines are saved with.
    /// </summary>
    public class ChartLayoutTests
    {
        [Fact]
        public void LayoutsStartAtZeroAndShareTheAxis()
        {
            Assert.Equal(new List<double> { 0, 0.25, 0.25, 0.25, 0.25 }, Misc.average_layout(4));
            Assert.Equal(new List<double> { 0, 0.25, 0.75 }, Misc.convert_to_actual_layout_ex(new List<double> { 1, 3 }));
            Assert.Equal(new List<double> { 0, 0.5, 1 }, Misc.convert_to_actual_layout(new List<double> { 2, 4 }, 4));
            Assert.Equal(new List<double> { 0 }, Misc.average_layout(0u));
        }

        [Fact]
        public void CoordinatesSnapToPixelsOrTheirCentres()
        {
            Assert.Equal(12, Misc.fix_position_value(12.7));
            Assert.Equal(0, Misc.fix_position_value(-3.2));
            Assert.Equal(9, Misc.fix_delta_value(10.9));
            Assert.Equal(5.5, Misc.fix_delta_yvalue(5.8));
            Assert.Equal(0, Misc.fix_delta_yvalue(1.4));
            Assert.Equal(new Point(3.5, 7.5), Misc.fix_new_point(new Point(3.9, 7.2)));
            Assert.Equal(new Point(3.9, 7.5), Misc.fix_y_point(new Point(3.9, 7.2)));
        }

        [Fact]
        public void SavedLineTimesArePackedProtocolMinutesAboveTheBarCountRange()
        {
            var time = new System.DateTime(2021, 3, 2, 9, 35, 0);
            long packed = Weldalio.Sdk.Helpers.to_garvitia_time(time);
            // a saved line's point is an absolute time above 100000000, a count of bars below it
            Assert.True(packed > 100000000);
            Assert.Equal(time, Weldalio.Sdk.Helpers.from_garvitia_time(packed));
        }

        [Fact]
        public void ZoomIsLockedOnlyWhileBothWidthsAreSet()
        {
            var zoom = new lock_candle_zoom_info();
            Assert.False(zoom.is_lock());
            zoom.lock_candle_zoom_point_width = Misc.point_widths[8];
            Assert.False(zoom.is_lock());
            zoom.lock_candle_zoom_internal_width = Misc.point_intervals[8];
            Assert.True(zoom.is_lock());
            zoom.lock_candle_zoom_point_width = zoom.lock_candle_zoom_internal_width = -1;
            Assert.False(zoom.is_lock());
        }
    }
}
