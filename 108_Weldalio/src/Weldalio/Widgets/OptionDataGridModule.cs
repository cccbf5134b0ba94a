/*
 * Module that registers the option analysis widget and creates it in DIY mode when no owner window
 * is given, or in normal mode for a window.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionDataGridModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.OptionAnalysis;
            }
        }

        public override Widget CreateWidget()
        {
            // Passes isDiy true with no window, and in both factories isOnlyAnalysis false, so
            // filter conditions are shown.
            return new OptionDataBoardWidget(null,true,false);
        }

        public virtual Widget CreateWidget(Sdk.LayoutWindow ownerWindow)
        {
            return new OptionDataBoardWidget(ownerWindow,false, false);
        }
    }
}
