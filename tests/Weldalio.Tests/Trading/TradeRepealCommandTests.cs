using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// The cancel of resting orders (the can-repeal grid, the chart's order lines, the board's order signs) goes to
    /// the order client as XD_CHEDAN with the orders in the form of its own order list; with no order window it
    /// waits for its login.
    /// </summary>
    [Collection("trader_instance")]
    public class TradeRepealCommandTests
    {
        [Fact]
        public void A_cancel_carries_its_orders_and_the_name_when_the_grid_gives_one()
        {
            var queue = trader_instance.get_instance().m_list_xiadan_queue;
            while (queue.TryDequeue(out _)) { }
            trader_instance.get_instance().handle_xiadan = 0;
            var security = Security.FromString("USHA600000");
            var order = new XiaDanTradeData { htbh = "77", order_direct = "B", order_status = 2, price = 10.5, wtsl = 1000, cjsl = 300 };

            trade_commands.instance.SendTradeRepealCommand(security, new List<XiaDanTradeData> { order }, "浦发<A>");
            trade_commands.instance.SendTradeRepealCommand(security, new List<XiaDanTradeData> { order });

            var queued = queue.ToArray();
            while (queue.TryDequeue(out _)) { }
            Assert.Equal(2, queued.Length);
            Assert.Equal(("XD_CHEDAN", "600000"), (queued[0].str_cmd, queued[0].str_StockCode));
            var item = "<data><item><code>600000</code><market>" + security.Market.Info.OldID + "</market><ID></ID><htbh>77</htbh>" +
                "<order_direct>B</order_direct><order_status>2</order_status><price>10.5</price><wtsl>1000</wtsl><cjsl>300</cjsl></item></data>";
            Assert.Equal("<stockname>浦发&lt;A&gt;</stockname>" + item, queued[0].str_XMLData);
            Assert.Equal(item, queued[1].str_XMLData);
        }
    }
}
