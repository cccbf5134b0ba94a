using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The cancel of resting orders (撤单): 032's can-repeal grids, 063's order lines and 108's bid/ask board
    /// (an order sign dropped outside the levels) hand the orders to cancel to the order window.
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>Cancels the orders of the security (the chart's order lines, the board's order signs).</summary>
        public void SendTradeRepealCommand(Weldalio.Core.Security security, List<XiaDanTradeData> datas)
        {
            SendTradeRepealCommand(security, datas, null);
        }

        /// <summary>
        /// Cancels the orders of the security, with its name where the caller has it (the grids): the order
        /// client's cancel command XD_CHEDAN (the boards' 撤单 menu entry's) for the security's code, sent as
        /// <see cref="SendToXiadan"/> sends; the XML is made by <see cref="MakeTradeRepealXml"/>.
        /// </summary>
        public void SendTradeRepealCommand(Weldalio.Core.Security security, List<XiaDanTradeData> datas, string name)
        {
            SendToXiadan("XD_CHEDAN", MakeTradeRepealXml(security, datas, name), security.Code.ToString());
        }

        /// <summary>
        /// The orders as "&lt;data&gt;&lt;item&gt;…&lt;/item&gt;&lt;/data&gt;", each item with the children that the
        /// order client's own list of today's orders carries (<see cref="TradePointManager.ParseXml"/> reads
        /// them, with the order's security or else the command's),
        /// after "&lt;stockname&gt;" when a name is given.
        /// </summary>
        public static string MakeTradeRepealXml(Weldalio.Core.Security security, List<XiaDanTradeData> datas, string name)
        {
            var xml = new StringBuilder();
            if (!string.IsNullOrEmpty(name))
            {
                xml.Append("<stockname>").Append(SecurityElement.Escape(name)).Append("</stockname>");
            }
            xml.Append("<data>");
            foreach (var data in datas ?? new List<XiaDanTradeData>())
            {
                string Number(double value) => value.ToString(CultureInfo.InvariantCulture);
                var code = Weldalio.Core.Security.IsNullOrBad(data.code) ? security : data.code;
                xml.Append("<item>")
                    .Append("<code>").Append(SecurityElement.Escape(code.Code.ToString())).Append("</code>")
                    .Append("<market>").Append(code.Market.Info.OldID).Append("</market>")
                    .Append("<ID>").Append(SecurityElement.Escape(data.ID ?? string.Empty)).Append("</ID>")
                    .Append("<htbh>").Append(SecurityElement.Escape(data.htbh ?? string.Empty)).Append("</htbh>")
                    .Append("<order_direct>").Append(SecurityElement.Escape(data.order_direct ?? string.Empty)).Append("</order_direct>")
                    .Append("<order_status>").Append(data.order_status).Append("</order_status>")
                    .Append("<price>").Append(Number(data.price)).Append("</price>")
                    .Append("<wtsl>").Append(Number(data.wtsl)).Append("</wtsl>")
                    .Append("<cjsl>").Append(Number(data.cjsl)).Append("</cjsl>")
                    .Append("</item>");
            }
            return xml.Append("</data>").ToString();
        }
    }
}
