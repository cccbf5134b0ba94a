using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// A quick order from a quote level (the bid/ask board, the big-trade list, a page's fast order) goes to
    /// the order client with the level's price; with no order window it waits for its login.
    /// </summary>
    [Collection("trader_instance")]
    public class QuickOrderCommandTests
    {
        [Fact]
        public void A_quick_order_carries_the_price_of_its_level_and_none_when_the_level_is_empty()
        {
            var queue = trader_instance.get_instance().m_list_xiadan_queue;
            while (queue.TryDequeue(out _)) { }
            trader_instance.get_instance().handle_xiadan = 0;
            var security = new Security("USHA", "600777");
            DataPool.MergeDataTable(security, new Dictionary<QuoteField, object> { [QuoteFields.bid_price_1] = 12.5 });

            trade_commands.instance.DoPKXiadan("XD_MAIRU", security, QuoteFields.bid_price_1.FieldID);
            trade_commands.instance.DoPKXiadan("XD_MAICHU", security, QuoteFields.ask_price_5.FieldID);

            var queued = queue.ToArray();
            while (queue.TryDequeue(out _)) { }
            Assert.Equal(2, queued.Length);
            Assert.Equal(("XD_MAIRU", "600777", "<price>12.5</price>"), (queued[0].str_cmd, queued[0].str_StockCode, queued[0].str_XMLData));
            Assert.Equal(("XD_MAICHU", ""), (queued[1].str_cmd, queued[1].str_XMLData));
        }
    }
}
