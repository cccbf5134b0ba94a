/*
 * Drives price-limit marks in three calls: set up plot parameters, compute data from
 * PriceLimitsEventArgs, then plot.
 */
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public interface ICandlePriceLimitsOperation
    {
        void InitPriceLimitsPlotParameter();
        void CalcPriceLimitsPlotData(Security security, PriceLimitsEventArgs args);
        void PriceLimitsPlot();
    }
}
