/*
 * Ties the realtime analysis widget key to a widget factory that builds a BreakingNewsWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class RealtimeAnalysisModule : ViewableModule
    {
        public RealtimeAnalysisModule()
        {
        }

        public override string WidgetKey
        {
            get { return WidgetKeys.RealtimeAnalysis; }
        }

        public override Widget CreateWidget()
        {
            // Each call creates a new widget, handed this module.
            return new BreakingNewsWidget(this);
        }
    }
}
