/*
 * Extends the period-settable contract with a preview page name and the chart's points tag.
 */
using Weldalio.Core;
using Weldalio.Context;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface IChartGuidSettable: ModuleModel.IPeriodSettable
    {
        string PriewPageName { set; get; }
        ChartPointsTag ChartPointsTag { set; get; }
    }
}
