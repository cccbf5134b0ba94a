/*
 * Registers a viewable module under the DIY position analysis widget key and creates a new widget
 * for it.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiyPositionAnalysisModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiyPositionAnalysis;

        public override Widget CreateWidget()
        {
            return new DiyPositionAnalysisWidget();
        }
    }
}
