/*
 * Maps a bar type to the matching ChartBarBase subclass and stamps that type onto the new
 * instance.
 */
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    public class ChartBarFactory
    {
        /// <summary>
        /// Normal and any unlisted type give null, so callers must check the result; only a created
        /// bar gets chartGroupBarTypes set. The returned bar has no view model or layout yet, and
        /// InitView and CreateMiniBar supply those.
        /// </summary>
        public static ChartBarBase CreateChartBar(ChartGroupBarTypes chartGroupBarTypes)
        {
            ChartBarBase chartBarBase = null;
            switch (chartGroupBarTypes)
            {
                case ChartGroupBarTypes.Normal:
                    chartBarBase = null;
                    break;
                case ChartGroupBarTypes.miniView:
                    chartBarBase = new MiniChartBar();
                    break;
                case ChartGroupBarTypes.miniViewWithMenu:
                    chartBarBase = new MiniChartBarWithMenu();
                    break;
                case ChartGroupBarTypes.MultiPeriodMiniView:
                    chartBarBase = new MultiPeriodMiniBar();
                    break;
                case ChartGroupBarTypes.MultStockMiniView:
                    chartBarBase = new MultiStockMiniBar();
                    break;
                case ChartGroupBarTypes.GlobalIndexChart:
                    chartBarBase = new GlobalIndexChartBar();
                    break;
                default:
                    break;
            }
            if (chartBarBase != null)
                chartBarBase.chartGroupBarTypes = chartGroupBarTypes;
            return chartBarBase;
        }
    }
}
