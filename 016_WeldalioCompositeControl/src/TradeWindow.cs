using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Frameless window of the trading dialogs (agreements, prompts); FlightSystemButtonGroup finds
    /// it as its parent window.
    /// </summary>
    public class TradeWindow : WeldalioWindow
    {
        public TradeWindow(bool is_need_resize_border = false)
            : base(is_need_resize_border)
        {
        }

        /// <summary>
        /// Set by the flight caption bar's close button just before it closes the window, so a
        /// Closing handler can tell that close from others.
        /// </summary>
        public bool IsCloseButtonOver { get; set; }
    }
}
