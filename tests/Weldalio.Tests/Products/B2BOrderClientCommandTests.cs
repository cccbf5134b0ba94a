using Product.B2B;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B session and commands with the order client that the product puts in at its start: a page
    /// that minimises the order window and asks for a trade token reaches the order client through them;
    /// with no order window both wait for its login.
    /// </summary>
    [Collection("trader_instance")]
    public class B2BOrderClientCommandTests
    {
        [Fact]
        public void ShowModeAndTokenRequestWaitForAMissingOrderWindow()
        {
            var (session, commands) = (trader_instance.instance, trade_commands.instance);
            try
            {
                trader_instance.instance = new TradeInstanceB2B();
                trade_commands.instance = new TradeCommandsB2B();

                ((TradeInstanceB2B)trader_instance.instance).SetTradeMode(TradeChangeShowMode.Minimize);
                ((TradeCommandsB2B)trade_commands.instance).RequestTradeToken();

                var queued = trader_instance.instance.m_list_xiadan_queue.ToArray();
                Assert.Equal(2, queued.Length);
                Assert.Equal((TradeCommandsB2B.ShowModeCommand, "<showmode>3</showmode>"), (queued[0].str_cmd, queued[0].str_XMLData));
                Assert.Equal(TradeCommandsB2B.TradeTokenCommand, queued[1].str_cmd);
            }
            finally
            {
                (trader_instance.instance, trade_commands.instance) = (session, commands);
            }
        }
    }
}
