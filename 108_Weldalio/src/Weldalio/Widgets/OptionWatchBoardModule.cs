/*
 * Module that registers the option watch board widget and creates it with an owner window, or
 * without one.
 */
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionWatchBoardModule: ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.OptionWatchBoard;
            }
        }

        public override Widget CreateWidget()
        {
            // A null owner window is passed straight to the watch board control.
            return new OptionWatchBoardWidget(null);
        }

        public override Widget CreateWidget(Weldalio.Sdk.LayoutWindow ownerWindow)
        {
            return new OptionWatchBoardWidget(ownerWindow);
        }
    }
}
