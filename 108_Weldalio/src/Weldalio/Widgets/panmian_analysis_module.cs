/*
 * Registers the tape-analysis widget under its key and creates panmian_analysis_Widget instances
 * for it.
 */
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class panmian_analysis_module : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TapeAnalysis;
        public override Widget CreateWidget()
        {
            return new panmian_analysis_Widget(this);
        }
    }
}
