using Flight.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    public class TradeSettingTests
    {
        // The order confirmation dialog reads OrderConfirm with "true" as its default and skips
        // itself once "don't ask again" has stored "false" under the same key.
        [Fact]
        public void DontAskAgainIsReadBackByTheConfirmationCheck()
        {
            var key = "TradeSettingTests." + ConfigureKeys.OrderConfirm;
            Assert.Equal("true", SettingManager.Instance.GetValue(key, "true", true));
            SettingManager.Instance.SetValue(key, "false");
            try
            {
                Assert.Equal("false", SettingManager.Instance.GetValue(key, "true", true));
            }
            finally
            {
                SettingManager.Instance.SetValue(key, "true");
            }
        }
    }
}
