using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class ChartModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.Charting;

        /// <summary>
        /// Each call builds a new widget bound to this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new ChartWidget(this);
        }
    }
}
