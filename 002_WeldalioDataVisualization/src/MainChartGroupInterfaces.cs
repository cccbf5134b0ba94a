using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    // The main chart page's own interfaces (MainChartGroup implements them; no other file names them),
    // with the members their names imply and the page holds.

    /// <summary>The indicator keys the page's trend, candle and tick chart groups show.</summary>
    public interface IChartGroupIndicator
    {
        HashSet<string> TrendIndicator { get; set; }

        HashSet<string> CandleIndicator { get; set; }

        HashSet<string> TickIndicator { get; set; }
    }

    /// <summary>Whether the page shows its chip-distribution button.</summary>
    public interface IChipButtonVisble
    {
        bool ChipButtonVisble { get; set; }
    }
}
