using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The settings a multi-stock comparison shares with each of its chart cells (ChartCoupleView) and its bar:
    /// CompareManager sets one on itself and pushes it, by this interface's property of that name, to every
    /// observed cell.
    /// </summary>
    public interface IChartGroupDataViewModel
    {
        Period CurPeriod { get; set; }

        bool IsShowWatchTools { get; set; }

        bool IsLinkageCrossLine { get; set; }

        bool IsShowFloatWindow { get; set; }

        HashSet<string> TrendHasSetUpIndicator { get; set; }

        HashSet<string> CandleHasSetUpIndicator { get; set; }
    }
}
