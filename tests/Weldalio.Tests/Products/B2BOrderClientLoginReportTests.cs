using Product.B2B;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The order client's sign-in report to the B2B main window: its fields are what the web pages read (the ETF
    /// zone's customer number), its trade code is the session's account and its window the order window.
    /// </summary>
    [Collection("trader_instance")]
    public class B2BOrderClientLoginReportTests
    {
        [Fact]
        public void ALoginReportLogsTheSessionInWithItsFields()
        {
            var session = new TradeInstanceB2B();
            Assert.False(session.NowTradeLoginInfoDic.TryGetValue(IntradeConst.ACCOUNT_CUSTOM_NUM, out _));

            session.ReceiveLoginReport(4242, "TradeCode=880011;customnum=12345678,Broken\r\nEmpty=");

            Assert.Equal("12345678", session.NowTradeLoginInfoDic["CustomNum"]);
            Assert.False(session.NowTradeLoginInfoDic.ContainsKey("Empty"));
            Assert.Equal("880011", session.account_trade_code);
            Assert.Equal(4242, session.handle_xiadan);
            Assert.True(session.is_loging);
        }
    }
}
