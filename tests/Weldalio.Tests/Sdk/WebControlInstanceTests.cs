using Weldalio.Sdk.WebIntegration;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// Pages that IE6 cannot show put a tip in their place: the installed version decides.
    /// </summary>
    public class WebControlInstanceTests
    {
        [Theory]
        [InlineData("6.0.2900.5512", true)]
        [InlineData("9.11.9600.19036", false)]
        [InlineData(null, false)]
        public void OnlyAnIe6VersionAsksForTheTip(string installed, bool tip)
        {
            Assert.Equal(tip, new WebControlInstance(() => installed).is_ie6());
        }
    }
}
