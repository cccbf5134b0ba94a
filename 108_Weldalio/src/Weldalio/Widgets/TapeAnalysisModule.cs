/*
 * Binds the tape analysis widget key to a new panmian_analysis_Widget, passing this module to its
 * constructor.
 */
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class TapeAnalysisModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TapeAnalysis;

        public override Widget CreateWidget()
        {
            return new panmian_analysis_Widget(this);
        }
    }
}
