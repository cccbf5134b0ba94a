using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>A volume as the chart axes and the star-sky legend label it (the axis' unit rule).</summary>
    public class VolumeLabelTests
    {
        [Theory]
        [InlineData(1234, 1, 5000, "F2", true, "1234.00")]
        [InlineData(56000, 1, 80000, "F1", true, "5.6万")]
        [InlineData(250000000, 1, 300000000, "F2", true, "2.50亿")]
        [InlineData(250000000, 100, 300000000, "F0", false, "250")]
        public void TheMaximumChoosesTheUnit(double volume, double unit_scale, double max, string format, bool show_unit, string text)
        {
            Assert.Equal(text, Helpers.ConverVolumeToString(volume, unit_scale, max, format, show_unit));
        }
    }
}
