using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The pie panel's slice queue (SortedQueueByPercent): slices come out smallest share first,
    /// whatever order they were pushed in, and an empty queue gives nothing.
    /// </summary>
    public class ArcQueueTests
    {
        [Fact]
        public void SlicesLeaveSmallestShareFirst()
        {
            var queue = new SortedQueueByPercent();
            queue.OrderPush(new ArcDataStruct("big", 0.5, false, "Brush.Red"));
            queue.OrderPush(new ArcDataStruct("small", 0.1, false, "Brush.Green"));
            queue.OrderPush(new ArcDataStruct("mid", 0.25, false, "Brush.Blue"));

            Assert.Equal(3, queue.GetLength());
            Assert.Equal(0.85, queue.GetSum(), 10);
            Assert.Equal("small", queue.Pop().displayname);
            Assert.Equal("mid", queue.Pop().displayname);
            Assert.Equal("big", queue.Pop().displayname);
            Assert.Null(queue.Pop());
        }
    }
}
