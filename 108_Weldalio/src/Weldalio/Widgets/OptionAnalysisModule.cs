/*
 * Ties the OptionAnalysis widget key to an OptionDataBoardWidget, built either standalone with no
 * owner window and both flags set, or for a given layout window with both flags cleared.
 */
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets
{
    public class OptionAnalysisModule : ViewableModule
    {
        public OptionAnalysisModule()
        {
        }

        public override string WidgetKey
        {
            get { return OptionAnalysis; }
        }

        public override Widget CreateWidget()
        {
            return new OptionDataBoardWidget(null, true, true);
        }
        /// <summary>
        /// Declared virtual rather than override, so it is a separate overload that the
        /// parameterless CreateWidget never calls.
        /// </summary>
        public virtual Widget CreateWidget(Sdk.LayoutWindow ownerWindow)
        {
            return new OptionDataBoardWidget(ownerWindow, false, false);
        }
    }
}
