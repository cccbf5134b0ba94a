/*
 * Supplies the trade panel widget, whose default layout shows a fixed label and whose data-feed
 * and market hooks do nothing.
 */
using Weldalio.Sdk.ModuleModel;

namespace Module.SystemStatusBoard
{
    public class TradePanelWidget : Widget
    {
        public TradePanelWidget(ViewableModule parent_module) : base(parent_module) { }

        /// <summary>
        /// Builds a new layout on each call, setting only Content.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout()
            {
                Content = "交易",
            };
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }
    }
}
