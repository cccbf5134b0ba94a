using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using Weldalio.UI.Theming;
using Weldalio.Sdk.TradeData;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart's order lines (063's position line, trade condition line and quick-trade icon) hand their orders
    /// to the order window: a condition order at a price, an order at the price line, a resting order's new price,
    /// a condition order changed or cancelled. They are named in the form of XD_MAIRU, XD_MAICHU and XD_CHEDAN.
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>A condition order to buy at the price (the chart's condition-order menu entry and price line).</summary>
        public void DoConditionXiadan(Weldalio.Core.Security security, string price)
        {
            ConditionOrderManager.ConditionOrderWndType = ConditionOrderWndType.ClickConditionBuy;
            SendToXiadan("XD_TIAOJIAN_MAIRU", PriceXml(price), security.Code.ToString());
        }

        /// <summary>
        /// A condition order to sell the position at the price (the position line dragged, the take-profit and
        /// stop-loss menu entries).
        /// </summary>
        public void DoPositionConditionXiadan(Weldalio.Core.Security security, string price)
        {
            ConditionOrderManager.ConditionOrderWndType = ConditionOrderWndType.ClickConditionSell;
            SendToXiadan("XD_TIAOJIAN_MAICHU", PriceXml(price), security.Code.ToString());
        }

        /// <summary>A buy (XD_MAIRU) or sell (XD_MAICHU) at the price of the chart's price line (<see cref="DoTrendOrder"/> sends through it).</summary>
        public void DoPriceLineXiadan(string cmd, Weldalio.Core.Security security, string price)
        {
            SendToXiadan(cmd, PriceXml(price), security.Code.ToString());
        }

        /// <summary>Resting orders moved to a new price (改单): the new price, then the orders as the cancel lists them.</summary>
        public void SendTradeAdjustCommand(Weldalio.Core.Security security, double price, List<XiaDanTradeData> datas)
        {
            SendToXiadan("XD_GAIDAN", PriceXml(price.ToString(CultureInfo.InvariantCulture)) + MakeTradeRepealXml(security, datas, null), security.Code.ToString());
        }

        /// <summary>A condition order's trigger moved to the price.</summary>
        public void SendModifyConditionOrderData(Weldalio.Core.Security security, ConditionOrderData data, string price)
        {
            SendToXiadan("XD_TIAOJIAN_GAIDAN", MakeConditionOrderXml(data, price), security.Code.ToString());
        }

        /// <summary>A condition order cancelled.</summary>
        public void SendRepealConditionOrderData(Weldalio.Core.Security security, ConditionOrderData data)
        {
            SendToXiadan("XD_TIAOJIAN_CHEDAN", MakeConditionOrderXml(data, null), security.Code.ToString());
        }

        /// <summary>
        /// The chart's security changed while a condition window the chart opened is up: the window is told the new
        /// code. With no live order window there is no condition window to tell, so nothing is sent.
        /// </summary>
        public void NotifyConditionCodeChanged(Weldalio.Core.Security security)
        {
            var handle = trader_instance.get_instance().handle_xiadan;
            if (handle <= 0 || !WinApi.IsWindow((IntPtr)handle))
                return;
            FastCallXiadanSingle("XD_TIAOJIAN_DAIMA", security.Code.ToString(), string.Empty, false, true, true, false, handle, "0");
        }

        /// <summary>A price as "&lt;price&gt;", or nothing when it is no number (the order window then asks for it).</summary>
        private static string PriceXml(string price)
        {
            return double.TryParse(price, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? "<price>" + price + "</price>" : string.Empty;
        }

        /// <summary>
        /// A condition order as "&lt;data&gt;&lt;item&gt;…&lt;/item&gt;&lt;/data&gt;", under the order client's own field ids
        /// (those <see cref="ConditionOrderManager"/> reads from its list), the trigger (xd_2003) at the new price where
        /// one is given; the batch (xd_2011) names the order.
        /// </summary>
        public static string MakeConditionOrderXml(ConditionOrderData data, string price)
        {
            string Text(string value) => SecurityElement.Escape(value ?? string.Empty);
            string Number(double value) => value.ToString(CultureInfo.InvariantCulture);
            var trigger = string.IsNullOrEmpty(price) ? Number(data.TriggerPrice) : Text(price);
            var xml = new StringBuilder("<data><item>");
            xml.Append("<xd_2102>").Append(Text(data.Security?.Code.ToString())).Append("</xd_2102>")
                .Append("<xd_2103>").Append(Text(data.StockName)).Append("</xd_2103>")
                .Append("<xd_2109>").Append(Text(data.Operation)).Append("</xd_2109>")
                .Append("<xd_2011>").Append(Text(data.Batch)).Append("</xd_2011>")
                .Append("<xd_2003>").Append(trigger).Append("</xd_2003>")
                .Append("<xd_2167>").Append(Text(data.TradeMarket)).Append("</xd_2167>")
                .Append("<xd_21080>").Append(Text(data.QuoteMarket)).Append("</xd_21080>")
                .Append("<xd_2007>").Append(Text(data.ConditionCallWay)).Append("</xd_2007>");
            if (data.ConditionCallWay == ConditionOrderManager.MoneyConditionType)
                xml.Append("<xd_2014>").Append(Number(data.EntrustMoney)).Append("</xd_2014>");
            else
                xml.Append("<xd_2008>").Append(Number(data.EntrustAmount)).Append("</xd_2008>");
            return xml.Append("</item></data>").ToString();
        }
    }
}
