using Weldalio.Core;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    public class IndustryChainTests
    {
        // FuturesChain marks the box of the viewed contract by comparing simplified codes.
        [Theory]
        [InlineData("rb2405", "rb")]
        [InlineData("SHFE9999", "SH")]
        [InlineData("TL2406", "T")]
        public void GetSimplifyCode_keeps_at_most_two_product_letters(string code, string simplified)
        {
            Assert.Equal(simplified, IndustryChain.GetSimplifyCode(new Security("ZFTS", code)));
        }
    }
}
