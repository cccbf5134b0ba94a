using System;
using System.Linq;
using System.Text;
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
        /// <summary>A passport whose configuration entry holds <paramref name="json"/>, as the sign-in server writes it.</summary>
        internal static string Passport(string json) =>
            "userid=u1|M_ServerInfoJson=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json))) + "|signvalid=2099010100";

        [Fact]
        public void ThePassportsServersReplaceTheEditionsDefaultsAndABrokenOneIsPassedOn()
        {
            var melleTor = new Product.B2B.MelleTor.PublicKeyConfigSpecial();
            try
            {
                PassportParser.ParseRspContent(Passport("{}"));
                Assert.Equal("YOUR_USER_BEHAVIOR_APP_KEY", melleTor.UserBehaviorAppKey);
                Assert.False(PassportFeedbackConfig.EnableFeedback());

                string passport = Passport("{\"BratenorServer\":{\"URL\":\"http://127.0.0.1:8/\",\"AppKey\":\"k1\"}," +
                                        "\"MiddleServer\":{\"URL\":\"http://127.0.0.1:9/\"},\"NetHall\":{\"WebURL\":\"http://127.0.0.1:7/hall\"}}");
                Assert.Equal(passport, PassportParser.ParseRspContent(passport));
                Assert.Equal("k1", melleTor.UserBehaviorAppKey);
                Assert.Equal("http://127.0.0.1:7/hall", PassportParser.Current.NetHall.WebURL);
                Assert.Equal("http://127.0.0.1:9/operationapi/pc/feedback/commit", PassportFeedbackConfig.SuggestUploadUrl);

                Assert.Equal(Passport("not json"), PassportParser.ParseRspContent(Passport("not json")));
                Assert.Equal("k1", melleTor.UserBehaviorAppKey);
            }
            finally
            {
                PassportParser.ParseRspContent(Passport("{}"));
            }
        }

        [Fact]
        public void AHostWithNoAddressListLeavesTheOtherHostsServersInUse()
        {
            try
            {
                PassportParser.ParseRspContent(Passport("{\"HttpDomainServer\":[{\"Host\":\"auth.example\"}," +
                                        "{\"Host\":\"push.example\",\"IpList\":[{\"IP\":\"127.0.0.1\",\"Port\":\"\",\"Type\":\"None\"}]}]}"));
                var parser = (DomainNameParser)Activator.CreateInstance(typeof(DomainNameParser), true);

                var servers = parser.GetIpsPortsByAddress("http://push.example/", "7001");
                Assert.Equal(new[] { "127.0.0.1:7001" }, servers.Select(it => it.ip + ":" + it.port));
            }
            finally
            {
                PassportParser.ParseRspContent(Passport("{}"));
            }
        }
    }
}
