using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The context helpers' text rules (IHelpers, registered by MiscHelperImpl; its class names WPF images, so it
    /// does not load under Mono): a custom title's width, the header's new-listing sign and its stop brand (TPBZ).
    /// </summary>
    public class HeaderTextRuleTests
    {
        [Fact]
        public void CustomTitleWidthAndNewListingSign()
        {
            Assert.Equal(2 + 2 + 1 + 1 + 1 + 2, Helpers.GetTextLength("自选A1(（"));
            Assert.Equal(-1, Helpers.GetTextLength("A-B"));
            Assert.Equal(("新上市", "", ""), (Helpers.GetNewListingSignText("1"), Helpers.GetNewListingSignText("0"), Helpers.GetNewListingSignText("")));
            Assert.Equal(("停牌有申报", ""), (Helpers.GetTPBZText("H"), Helpers.GetTPBZText("Y")));
        }
    }
}
