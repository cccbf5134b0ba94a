using Product.B2B;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// What the B2B push client registers with: the passport's push values (a guest's id, the
    /// station type; the guest app code where the passport gives none), and the logout and gateway
    /// states.
    /// </summary>
    [Collection("SignedInUser")]
    public class B2BPushRegisterTests
    {
        [Fact]
        public void TheRegisterCarriesThePassportsPushValuesAndLogoutItsState()
        {
            try
            {
                PassportParser.ParseRspContent(B2BPassportTests.Passport("{\"TcpClientServer\":{\"GuestUid\":\"guest7\",\"StationType\":\"ZX\"}}"));
                var register = new PushRegister(false);
                Assert.Equal("guest7", register.UserId);
                Assert.StartsWith("{\"uid\":\"guest7\",\"status\":1,\"stationType\":\"ZX\",\"appCode\":\"jalsavan\",", register.ToJson());
                Assert.StartsWith("{\"uid\":\"guest7\",\"status\":2,", register.GetLogoutJson());

                var safety = new PushRegister(true);
                Assert.StartsWith("{\"uid\":\"guest7\",\"status\":3,", safety.ToJson());
                Assert.StartsWith("{\"uid\":\"guest7\",\"status\":4,", safety.GetLogoutJson());
            }
            finally
            {
                PassportParser.ParseRspContent(B2BPassportTests.Passport("{}"));
            }
        }
    }
}
