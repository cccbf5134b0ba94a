/*
 * Module whose only job is to create a DataAnalysisWidget under the data-analysis widget key.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DataAnalysisModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DataAnalysis;

        public override Widget CreateWidget()
        {
            return new DataAnalysisWidget(this);
        }
    }
}
