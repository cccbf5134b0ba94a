using System;
using Weldalio.UI.Theming;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trading-account menu's commands to the order client (016's <c>TradeAccountMenu</c>: an
    /// account's order management and simulated trading).
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>
        /// An account's order management: the menu's command with the account's XML goes to the
        /// order window. With no order window the client is started and the command waits in the
        /// queue that its login hands on.
        /// </summary>
        public void WeiTuoMenu(string cmd, string accountXml)
        {
            SendToXiadan(cmd, accountXml);
        }

        /// <summary>
        /// Simulated trading (模拟炒股): asked of the order client with the command under the name the
        /// menu calls it by, brought up or started as <see cref="WeiTuoMenu"/> does.
        /// </summary>
        public void monichaogu()
        {
            SendToXiadan(nameof(monichaogu), string.Empty);
        }

        /// <summary>
        /// The quick order from a quote level (盘口下单: the bid/ask boards, the big-trade list, the pages'
        /// fast orders): the command (XD_MAIRU buy, XD_MAICHU sell) for the security's code with the price
        /// the quote field of that level holds now, as "&lt;price&gt;" (the callers name it a
        /// price level); with no price held, none is sent and the order window asks for one. Sent as
        /// <see cref="SendToXiadan"/> sends.
        /// </summary>
        public void DoPKXiadan(string cmd, Weldalio.Core.Security security, long fieldId)
        {
            var price = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, Weldalio.Core.Data.DataModelConstants.GetQuoteField((uint)fieldId));
            var xml = double.IsNaN(price) ? string.Empty : "<price>" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</price>";
            SendToXiadan(cmd, xml, security.Code.ToString());
        }

        /// <summary>
        /// The quick order from a full-speed (逐笔) level row: the price of the chosen row of the sell or buy rows
        /// (its <c>latest</c> field), sent as the level form above sends it; a row past the list sends none.
        /// </summary>
        public void DoPKXiadan(string cmd, Weldalio.Core.Security security, System.Collections.Generic.List<System.Collections.Generic.Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>> buyRows,
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>> sellRows, int selectIndex, bool is_sell)
        {
            var rows = is_sell ? sellRows : buyRows;
            var price = selectIndex >= 0 && selectIndex < rows.Count && rows[selectIndex].TryGetValue(Weldalio.Core.QuoteFields.latest, out var value)
                ? value.ValueAsDouble() : double.NaN;
            var xml = double.IsNaN(price) ? string.Empty : "<price>" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</price>";
            SendToXiadan(cmd, xml, security.Code.ToString());
        }

        /// <summary>
        /// Sends a command to the order window as the pages' fast calls do (shown, alerts closed);
        /// starts the client first when it is not running.
        /// </summary>
        private void SendToXiadan(string cmd, string xml, string code = "")
        {
            var handle = trader_instance.get_instance().handle_xiadan;
            if (handle <= 0 || !WinApi.IsWindow((IntPtr)handle))
            {
                DoShowXiadan();
            }
            FastCallXiadanSingle(cmd, code, xml, false, true, true, false, handle, "0");
        }
    }
}
