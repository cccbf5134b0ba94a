using Product.B2B;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The passport that a B2B sign-in receives configures the product: the edition's behaviour
    /// statistics key and the feedback address follow it; a passport that is no configuration
    /// leaves the one read before.
    /// </summary>
    [Collection("SignedInUser")]
    public class B2BPassportTests
    {
        [Fact]
        public void ThePassportsServersReplaceTheEditionsDefaultsAndABrokenOneIsPassedOn()
        {
            var melleTor = new Product.B2B.MelleTor.PublicKeyConfigSpecial();
            try
            {
                PassportParser.ParseRspContent("{}");
                Assert.Equal("YOUR_USER_BEHAVIOR_APP_KEY", melleTor.UserBehaviorAppKey);
                Assert.False(PassportFeedbackConfig.EnableFeedback());

                const string passport = "{\"BratenorServer\":{\"URL\":\"http://127.0.0.1:8/\",\"AppKey\":\"k1\"}," +
                                        "\"MiddleServer\":{\"URL\":\"http://127.0.0.1:9/\"},\"NetHall\":{\"WebURL\":\"http://127.0.0.1:7/hall\"}}";
                Assert.Equal(passport, PassportParser.ParseRspContent(passport));
                Assert.Equal("k1", melleTor.UserBehaviorAppKey);
                Assert.Equal("http://127.0.0.1:7/hall", PassportParser.Current.NetHall.WebURL);
                Assert.Equal("http://127.0.0.1:9/operationapi/pc/feedback/commit", PassportFeedbackConfig.SuggestUploadUrl);

                Assert.Equal("not json", PassportParser.ParseRspContent("not json"));
                Assert.Equal("k1", melleTor.UserBehaviorAppKey);
            }
            finally
            {
                PassportParser.ParseRspContent("{}");
            }
        }
    }
}
