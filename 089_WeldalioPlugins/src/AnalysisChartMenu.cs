/*
 * Plain data holder pairing an analysis chart type with a header key, content text and a no-data
 * key.
 */
using Weldalio.DataModel.Business.Foundation;

namespace Weldalio.Plugins
{
    internal class AnalysisChartMenu
    {
        public AnalysisChartType ChartType { get; set; }

        public string HeaderKey { get; set; }

        public string BratenorContent { get; set; }

        public string NoDataKey { get; set; }
    }
}
