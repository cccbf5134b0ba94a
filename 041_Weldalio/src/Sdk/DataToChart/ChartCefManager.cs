using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.DataToChart
{
    /// <summary>
    /// The grid's chart windows: which header field the pop-up chart was asked for, with its column, so that
    /// DataToChartConfig.GetPopDataToChart builds that field's chart.
    /// </summary>
    public class ChartCefManager
    {
        public static ChartCefManager Instance { get; } = new ChartCefManager();

        private ChartCefManager()
        {
        }

        /// <summary>The header field whose chart is shown.</summary>
        public Field ClickField { get; set; }

        /// <summary>The column of <see cref="ClickField"/>.</summary>
        public IDDtos CurrentIDDtos { get; set; }
    }
}
