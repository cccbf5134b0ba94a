/*
 * Registers under the WatchAssist widget key and creates a FuturesWatchAssistWidget with its
 * small-window button and title panel shown.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesWatchAssistModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.WatchAssist;

        public FuturesWatchAssistModule()
        {
        }

        public override Widget CreateWidget()
        {
            var widget = new FuturesWatchAssistWidget();
            widget.SetSmallWindowButtonVisible(true);
            widget.SetTitlePanelVisible(true);
            return widget;
        }
    }
}
