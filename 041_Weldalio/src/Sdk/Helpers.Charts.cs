using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The small chart groups that the pages lay beside their lists: a chart group of the given bar
    /// types, made by the mini chart group module and tagged with its place on the page, so that
    /// its periods and indicators are kept per page and place.
    /// </summary>
    public static partial class Helpers
    {
        public static Widget MakeChartNumber01(ChartGroupBarTypes chartGroupBarTypes = ChartGroupBarTypes.None)
        {
            return MakeChartGroupByPosition(ChartPostions.Number01, chartGroupBarTypes);
        }

        public static Widget MakeChartNumber02(ChartGroupBarTypes chartGroupBarTypes = ChartGroupBarTypes.None)
        {
            return MakeChartGroupByPosition(ChartPostions.Number02, chartGroupBarTypes);
        }

        /// <summary>
        /// Null when no mini chart group module is loaded.
        /// </summary>
        public static Widget MakeChartGroupByPosition(ChartPostions position, ChartGroupBarTypes chartGroupBarTypes)
        {
            var widget = ModuleHost.GetViewableModule(WidgetKeys.MiniChartGroupWidget)?.CreateMiniWidgets(chartGroupBarTypes);
            if (widget is IChartGuidSettable chart)
            {
                chart.ChartPointsTag = GetChartGuid(position, false);
            }
            return widget;
        }

        /// <summary>
        /// The saved tag of the chart at this place on the current page, else a new one with the
        /// default period (intraday when isTrend) and indicators.
        /// </summary>
        public static ChartPointsTag GetChartGuid(ChartPostions position, bool isTrend)
        {
            return GetChartGuid(ModuleHost.CurrentPageName, position.ToString(), isTrend);
        }

        /// <summary>
        /// The same for the chart kept under a key of the named page (a place, or a floating
        /// plug-in's instance guid).
        /// </summary>
        public static ChartPointsTag GetChartGuid(string pageName, string key, bool isTrend)
        {
            return XmlManagerPage.Instance.UserConfig.GetPageCoding(pageName, key, isTrend);
        }
    }
}
