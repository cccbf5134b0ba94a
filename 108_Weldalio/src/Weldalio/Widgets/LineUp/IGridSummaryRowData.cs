using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The grid header's summary row data (RequestSummaryData): per-column peak values and
    /// distributions fetched for the listed securities, which the header plots, filters and cell
    /// bars read by field id.
    /// </summary>
    public interface IGridSummaryRowData
    {
        /// <summary>
        /// False while the statistics service cannot summarise the list; the plots then show a hint.
        /// </summary>
        bool IsHqInst { get; }

        void ClearSummaryData();

        void AddAllPeakValueField();

        void ClearPeakValueField();

        void RemovePeakValueField(uint field);

        bool TryGetPeakData(uint fieldID, out ChartList chartData);

        bool TryGetChartData(uint fieldID, out ChartList chartData);

        void RequestAllColumnValue(ICollection<Security> securities);

        Task RequestColumnPeakValueAsync(List<uint> peakFields);
    }
}
