using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The B2B editions' commands to the order client, on top of the shared ones. Only the member the
    /// program's files call is here: a jump to one of the order client's menus (the clearance page is
    /// menu "630"), sent as one command to its window like the shared commands.
    /// </summary>
    public class TradeCommandsB2B : trade_commands
    {
        /// <summary>The command that opens a menu of the order client (Ruling 3: the callers' name for it).</summary>
        public const string JumpMenuCommand = "JumpMenu";

        public void SendJumpMenuToTrade(string menuId)
        {
            FastCallXiadanSingle(JumpMenuCommand, string.Empty, "<menuid>" + System.Security.SecurityElement.Escape(menuId) + "</menuid>",
                hide_active: false, pop_up: true, close_alert: true, return_result: false,
                hwnd: trader_instance.get_instance().handle_xiadan, hq_callway: "0");
        }
    }
}
