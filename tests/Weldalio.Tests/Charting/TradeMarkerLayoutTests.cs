using System;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// Where a trade point's marker goes (063's TradeMarkerLayoutCalculator, which BTSpoints, ManyDaysBTSpoints and
    /// HistoryTrendBTSpoints use for every mark): the preferred side while the icon fits there, the other side when only
    /// that fits, the icon pulled back inside the plot when neither fits.
    /// </summary>
    public class TradeMarkerLayoutTests
    {
        // Internal to the chart components (their users name WPF types), so reached as the components reach it.
        private static readonly Type Calculator = typeof(Security).Assembly.GetType("Weldalio.DataVisualization.Component.TradeMarkerLayoutCalculator");

        private static (bool Down, double IconTop, double LineEnd) Layout(double pointY, double top, double bottom, bool preferDown)
        {
            object layout = Calculator.GetMethod("Calculate").Invoke(null, new object[] { pointY, top, bottom, preferDown });
            T Get<T>(string name) => (T)layout.GetType().GetProperty(name).GetValue(layout);
            return (Get<bool>("DrawDown"), Get<double>("IconTop"), Get<double>("LineEndY"));
        }

        [Fact]
        public void TheMarkerHangsOnItsPreferredSideWhileTheIconFits()
        {
            // Room on both sides: the preference decides; the icon is 40 below or 56 above the point.
            Assert.Equal((true, 140d, 140d), Layout(100, 0, 300, true));
            Assert.Equal((false, 44d, 56d), Layout(100, 0, 300, false));

            // Near the bottom a buy's icon goes above; near the top (under the 24 px header) a sell's goes below.
            Assert.False(Layout(270, 0, 300, true).Down);
            Assert.True(Layout(50, 0, 300, false).Down);

            // A plot too short for either side: the preferred side, the icon kept inside (top 24, bottom - 16).
            var squeezed = Layout(40, 0, 60, true);
            Assert.True(squeezed.Down);
            Assert.Equal(44d, squeezed.IconTop);
            Assert.Equal(60d, squeezed.LineEnd);
        }
    }
}
