using System.Windows;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The connectors of the futures industry-chain diagrams (DrawLine): where a line leaves and
    /// enters a box, the shared bend of a fan from one box to two, and the arrow head at a line's end.
    /// </summary>
    public class ChainConnectorTests
    {
        private static readonly Rect Source = new Rect(0, 40, 100, 20);

        [Fact]
        public void AFanBendsHalfwayAndEntersEachTargetAtItsSide()
        {
            var upper = new Rect(200, 0, 80, 20);
            var lower = new Rect(200, 80, 80, 20);
            var branches = DrawLine.FanPoints(Source, upper, lower, Direction.Right, Direction.Left);

            Assert.Equal(new[] { new Point(100, 50), new Point(150, 50), new Point(150, 10), new Point(200, 10) }, branches[0]);
            Assert.Equal(new[] { new Point(100, 50), new Point(150, 50), new Point(150, 90), new Point(200, 90) }, branches[1]);

            // Turned a quarter: from the bottom of a box into the tops of two below it.
            var below = DrawLine.FanPoints(Source, new Rect(0, 100, 40, 20), new Rect(60, 100, 40, 20), Direction.Bottom, Direction.Top);
            Assert.Equal(new[] { new Point(50, 60), new Point(50, 80), new Point(20, 80), new Point(20, 100) }, below[0]);
            Assert.Equal(new Point(80, 100), below[1][3]);
        }

        [Fact]
        public void TheArrowHeadStandsBackFromTheTipAcrossTheLine()
        {
            Point[] head = DrawLine.ArrowHead(new Point(0, 0), new Point(10, 0));
            Assert.Equal(new Point(10 - DrawLine.ArrowLength, DrawLine.ArrowHalfWidth), head[0]);
            Assert.Equal(new Point(10 - DrawLine.ArrowLength, -DrawLine.ArrowHalfWidth), head[1]);

            // A line of no length has no direction: the head collapses onto its tip.
            Assert.Equal(new[] { new Point(5, 5), new Point(5, 5) }, DrawLine.ArrowHead(new Point(5, 5), new Point(5, 5)));
            Assert.Equal(Source.BottomLeft, DrawLine.SidePoint(Source, Direction.BottomLeft));
        }
    }
}
