using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class ChartModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.Charting;

        /// <summary>
        /// The resources the charts' shared pens come from (QuickPens): the application's theme resources,
        /// which hold the chart pens by key as the theme's pen indexer reads them.
        /// </summary>
        public static System.Windows.ResourceDictionary ChartSharedResources => System.Windows.Application.Current.Resources;

        /// <summary>
        /// Each call builds a new widget bound to this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new ChartWidget(this);
        }
    }
}
