using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>The futures kind the F10 page and the industry lists read from a contract code.</summary>
    public class FuturesKindTests
    {
        [Theory]
        [InlineData("rb2410", "rb")]
        [InlineData("600000", "")]
        [InlineData("", "")]
        public void KindIsTheCodesLettersBeforeItsDigits(string code, string kind)
        {
            Assert.Equal(kind, StringHelperClass.GetTypeStr(code));
        }
    }
}
