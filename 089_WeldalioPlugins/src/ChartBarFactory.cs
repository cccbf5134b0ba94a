/*
 * Maps a ChartGroupBarTypes value to a new chart bar instance and stamps that same value onto the
 * instance, so each bar carries the type it was created for.
 */
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public static class ChartBarFactory
    {
        public static ChartBarBase CreateChartBar(ChartGroupBarTypes chartGroupBarTypes)
        {
            ChartBarBase chartBar = null;
            switch (chartGroupBarTypes)
            {
                // MiniBarCollection, like any value without a case, leaves chartBar null, so the
                // caller gets null back.
                case ChartGroupBarTypes.MiniBarCollection:
                    break;
                case ChartGroupBarTypes.MiniChartBar:
                    chartBar = new MiniChartBar();
                    break;
                case ChartGroupBarTypes.MiniChartBarWithMenu:
                    chartBar = new MiniChartBarWithMenu();
                    break;
                case ChartGroupBarTypes.MultiPeriodMiniBar:
                    chartBar = new MultiPeriodMiniBar();
                    break;

                case ChartGroupBarTypes.MultiStockMiniBar:
                    chartBar = new MultiStockMiniBar();
                    break;
                case ChartGroupBarTypes.GlobalIndexChartBar:
                    chartBar = new GlobalIndexChartBar();
                    break;
                case ChartGroupBarTypes.CustomMiniChartBarWithMenu:
                    chartBar = new CustomMiniChartBarWithMenu();
                    break;
            }

            // The null check means unmapped types return null here instead of throwing, and only
            // bars that were created are tagged.
            if (chartBar != null) chartBar.chartGroupBarTypes = chartGroupBarTypes;

            return chartBar;
        }
    }
}
