using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// What the header pieces (column headers, filters, summary data, chart windows) ask of the
    /// grid's header manager (HeaderManager).
    /// </summary>
    public interface IGridManagerFunc
    {
        bool IsOnline { get; }

        bool SummaryRowIsVisable { get; }

        Block PageBlock { get; }

        IGridHeaderSortManager GridHeaderSortManager { get; }

        IGridHeaderFilterManager GridHeaderFilterManager { get; }

        IGridHeaderVisualManager GridHeaderVisualManager { get; }

        IGridSummaryRowData RequestSummaryInstance { get; }

        CustomGridHeader GetCustomGridHeader(Field field);

        void UpdateHistogramCharData(Dictionary<FilterMarketType, BarChartBase> dicData);

        void UpdateSercurityGrid();

        void ReplotAll();

        /// <summary>
        /// Redraws the header plots of the given field ids.
        /// </summary>
        void Replot(List<string> fields);

        void CreatePopCefChart(string titleText);
    }
}
