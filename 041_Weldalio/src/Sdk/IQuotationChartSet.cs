using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart grid of a quotation page (intraday, candle and tick charts under one tab bar), as
    /// the pages that hold it drive it.
    /// </summary>
    public interface IQuotationChartSet
    {
        /// <summary>
        /// Shows the chart a page code names ("TREND", a period key, ...); false when the code
        /// names none.
        /// </summary>
        bool change_page(string code);

        /// <summary>
        /// The indicator packs of the intraday chart.
        /// </summary>
        HashSet<string> TrendIndicator { get; set; }

        /// <summary>
        /// The indicator packs of the candle chart.
        /// </summary>
        HashSet<string> CandleIndicator { get; set; }

        /// <summary>
        /// Whether the chart shown lets the page show its panels around it.
        /// </summary>
        bool IsArroundContainerSupport { get; }

        /// <summary>
        /// The list the chart steps through (page up and down) and the security shown from it.
        /// </summary>
        void set_lastSecurities(ICollection<Security> securities, Security currentsecurity);

        /// <summary>
        /// The grid the chart's floating windows dock in.
        /// </summary>
        Grid dock_grid { set; }
    }
}
