using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The B2B editions' commands to the order client, on top of the shared ones (the running
    /// <see cref="trade_commands.instance"/> from the product's start): a jump to one of the order
    /// client's menus (the clearance page is menu "630"), the order window's show mode and a request
    /// for the trade token that the business page passes on; each sent as one command to its window
    /// like the shared commands.
    /// </summary>
    public class TradeCommandsB2B : trade_commands
    {
        /// <summary>The command that opens a menu of the order client (the callers' name for it).</summary>
        public const string JumpMenuCommand = "JumpMenu";

        /// <summary>The command that sets the order window's show mode (the callers' name for it).</summary>
        public const string ShowModeCommand = "MinMax";

        /// <summary>The command that asks the order client for a trade token (the callers' name for it).</summary>
        public const string TradeTokenCommand = "TradeToken";

        /// <summary>The command that asks the order client for the cleared stocks' review (the callers' name for it).</summary>
        public const string ClearanceStockReviewCommand = "ClearanceStockReivew";

        /// <summary>
        /// Asks the order client for the cleared stocks' review; the XML carries the query id under which its reply
        /// comes back to <see cref="XDRequestManager"/>.
        /// </summary>
        public void RequestClearanceStockReivew(string xml)
        {
            SendToTrade(ClearanceStockReviewCommand, xml);
        }

        public void SendJumpMenuToTrade(string menuId)
        {
            SendToTrade(JumpMenuCommand, "<menuid>" + System.Security.SecurityElement.Escape(menuId) + "</menuid>");
        }

        /// <summary>The order window's show mode, as its number in <see cref="TradeChangeShowMode"/>.</summary>
        public void SendMinMaxToTrade(TradeChangeShowMode mode)
        {
            SendToTrade(ShowModeCommand, "<showmode>" + (int)mode + "</showmode>");
        }

        /// <summary>Asks for a trade token; the order client's answer goes to <see cref="TradeTokenReplyNotify"/>.</summary>
        public void RequestTradeToken()
        {
            SendToTrade(TradeTokenCommand, string.Empty);
        }

        private void SendToTrade(string command, string xml)
        {
            FastCallXiadanSingle(command, string.Empty, xml,
                hide_active: false, pop_up: true, close_alert: true, return_result: false,
                hwnd: trader_instance.get_instance().handle_xiadan, hq_callway: "0");
        }
    }
}
