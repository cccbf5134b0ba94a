/*
 * Flags for showing diagnosis and full market monitoring, plus nested settings for big-trade
 * analysis and the nine control.
 */
using Weldalio.Sdk.Abstractions;
namespace Weldalio.Widgets.Abstractions
{
    public interface IChartGridConfigurable
    {
        bool IsDiagnosisShow { get; set; }
        bool IsFullMarketMonitoringShow { get; set; }

        INewBigTradeAnlysisConfigurable NewBigTradeAnlysisConfigure { get; set; }
        INineControlConfiguarable NineControlConfigure { get; set; }
    }
}
