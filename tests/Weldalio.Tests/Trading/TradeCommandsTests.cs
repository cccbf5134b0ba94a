using System.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// trade_commands hands the order client its commands; with no order window running they wait in
    /// trader_instance's queue, which the window's arrival and login hand on.
    /// </summary>
    [Collection("trader_instance")]
    public class TradeCommandsTests
    {
        private static trader_req_queue[] Drain()
        {
            var queue = trader_instance.get_instance().m_list_xiadan_queue;
            var items = queue.ToArray();
            while (queue.TryDequeue(out _)) { }
            return items;
        }

        [Fact]
        public void Commands_for_a_missing_order_window_wait_in_the_queue()
        {
            Drain();
            trader_instance.get_instance().handle_xiadan = 0;

            trade_commands.instance.FastCallXiadanSingle("XD_FOCUS", "600000", "<x/>", false, true, true, false, 0, "2");
            trade_commands.instance.registerJsonEx("{\"type\":\"order\"}");

            var queued = Drain();
            Assert.Equal(2, queued.Length);
            Assert.Equal(("XD_FOCUS", "600000", "<x/>"), (queued[0].str_cmd, queued[0].str_StockCode, queued[0].str_XMLData));
            // the login's replay sends it with the call way it was asked with
            Assert.Equal("2", queued[0].HqCallway);
            // the page's extension request goes out as it is when the window arrives
            Assert.Equal(("Inside_Msg", "{\"type\":\"order\"}"), (queued[1].str_cmd, queued[1].str_XMLData));
        }

        [Fact]
        public void Command_line_and_message_forms()
        {
            Assert.Equal("hq_callway=0 -sc 600", trade_commands.instance.MakeXiadanCmd(new[] { "hq_callway=0" }, "-sc 600", ""));
            Assert.Equal("-sc 600", trade_commands.instance.MakeXiadanCmd(new[] { "" }, "-sc 600"));

            var message = trade_commands.MakeXiadanMessage("buy", "60<0", "<p/>", true, false, true, false, "1");
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"GB2312\"?>", message);
            Assert.Contains("hide_active=\"1\" pop_up=\"0\" close_alert=\"1\" return_result=\"0\" hq_callway=\"1\"", message);
            Assert.EndsWith("<cmd>buy</cmd><stockcode>60&lt;0</stockcode><p/></message>", message);
        }
    }
}
