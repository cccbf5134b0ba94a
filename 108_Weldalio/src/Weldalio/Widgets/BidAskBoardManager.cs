/*
 * Keeps one shared holder, reachable through a static property, that pairs a Widget with the
 * WeldalioWindow it belongs to.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class BidAskBoardManager
    {
        /// <summary>
        /// Starts as an empty instance, and any caller may replace it.
        /// </summary>
        public static BidAskSubWidgetInstance Current { get; set; } = new BidAskSubWidgetInstance();

        public BidAskBoardManager() { }
    }

    public class BidAskSubWidgetInstance
    {
        public Widget WeiTuoDetailWidget { get; set; }

        public WeldalioWindow WeiTuoDetailWindow { get; set; }
    }
}
