/*
 * Supplies a table widget under a fixed key and builds each one on demand.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.Widgets
{
    public class WeldalioTableModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.WeldalioTableOldWidget;

        /// <summary>
        /// Every call creates a new widget with its own RequestService.
        /// </summary>
        public override Widget CreateWidget() => new WeldalioTableWidget(this)
        {
            RequestService = new RequestService()
        };
    }
}
