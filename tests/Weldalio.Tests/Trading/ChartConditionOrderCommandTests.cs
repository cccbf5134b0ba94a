using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.TradeData;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// The chart's order lines hand condition orders to the order client: a position line dragged asks for a
    /// condition sell at its price (and the chart remembers that it opened that window); a condition line dragged
    /// sends the order under the client's own field ids with its new trigger price.
    /// </summary>
    [Collection("trader_instance")]
    public class ChartConditionOrderCommandTests
    {
        [Fact]
        public void A_dragged_position_line_and_condition_line_reach_the_order_client()
        {
            var queue = trader_instance.get_instance().m_list_xiadan_queue;
            while (queue.TryDequeue(out _)) { }
            trader_instance.get_instance().handle_xiadan = 0;
            var security = Security.FromString("USHA600000");
            var order = new ConditionOrderData
            {
                Security = security, StockName = "浦发&", Operation = "卖出", Batch = "B9", TriggerPrice = 10.2,
                TradeMarket = "1", QuoteMarket = "USHA", ConditionCallWay = ConditionOrderManager.MoneyConditionType, EntrustMoney = 5000, EntrustAmount = 300,
            };

            trade_commands.instance.DoPositionConditionXiadan(security, "10.35");
            var windowType = ConditionOrderManager.ConditionOrderWndType;
            trade_commands.instance.SendModifyConditionOrderData(security, order, "9.8");

            var queued = queue.ToArray();
            while (queue.TryDequeue(out _)) { }
            ConditionOrderManager.ConditionOrderWndType = ConditionOrderWndType.Unknown;
            Assert.Equal(ConditionOrderWndType.ClickConditionSell, windowType);
            Assert.Equal(2, queued.Length);
            Assert.Equal(("XD_TIAOJIAN_MAICHU", "600000", "<price>10.35</price>"), (queued[0].str_cmd, queued[0].str_StockCode, queued[0].str_XMLData));
            Assert.Equal("XD_TIAOJIAN_GAIDAN", queued[1].str_cmd);
            Assert.Equal("<data><item><xd_2102>600000</xd_2102><xd_2103>浦发&amp;</xd_2103><xd_2109>卖出</xd_2109><xd_2011>B9</xd_2011>" +
                "<xd_2003>9.8</xd_2003><xd_2167>1</xd_2167><xd_21080>USHA</xd_21080><xd_2007>3</xd_2007><xd_2014>5000</xd_2014></item></data>",
                queued[1].str_XMLData);
        }
    }
}
