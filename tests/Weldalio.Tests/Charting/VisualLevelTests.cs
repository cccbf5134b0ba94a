using Weldalio.Common.Managers;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The drawing layers of a chart canvas: a visual's level is its place in VisualLevelManager's
    /// list, so the axis lies lowest and the right-click menu on top; a layer the list does not name
    /// has no level.
    /// </summary>
    public class VisualLevelTests
    {
        [Fact]
        public void LaterLayersDrawAboveEarlierOnesAndUnlistedLayersHaveNoLevel()
        {
            var levels = VisualLevelManager.Instance;
            Assert.Equal(0, levels.GetVisualLevel(VisualLevelType.Axis));
            Assert.Equal(14, levels.GetVisualLevel(VisualLevelType.RightClickMenuVisual));
            Assert.Equal(-1, levels.GetVisualLevel(VisualLevelType.Default));
        }
    }
}
