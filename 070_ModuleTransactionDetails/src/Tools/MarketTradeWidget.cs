using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Module.TransactionDetails.Tools
{
    /// <summary>
    /// Hosts the module's view in the terminal; the market and data-feed hooks do nothing, so the
    /// content does not react to a market change.
    /// </summary>
    public class MarketTradeWidget : Widget
    {
        /// <summary>
        /// Initialize the Widget instance
        /// </summary>
        /// <param name="parent_module"></param>
        public MarketTradeWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Background = QuickBrushes.Transparent;
        }

        /// <summary>
        /// Create the default content for this widget
        /// </summary>
        /// <returns>a widget layout instance presented to users</returns>
        public override WidgetLayout CreateDefaultLayout()
        {
            // Transparent on both the widget and the layout, so the host background shows through.
            return new WidgetLayout()
            {
                Content = new UserControl1(),
                Background = QuickBrushes.Transparent
            };
        }

        /// <summary>
        /// Signals that the selected market has been changed by the user
        /// You should respond by updating your content(if neccessary)!
        /// </summary>
        /// <param name="market">the new market</param>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Called when you should start to acquire market data
        /// </summary>
        public override void StartDataFeed()
        {
        }

        /// <summary>
        /// Called when you should stop acquiring market data
        /// </summary>
        public override void StopDataFeed()
        {
        }
    }
}
