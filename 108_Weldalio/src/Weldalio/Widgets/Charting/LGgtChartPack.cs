using GalvoLin.Charting;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// The Stock Connect money charts' base: a chart that names the node its own settings are kept
    /// under.
    /// </summary>
    public class LGgtChartPack : ChartPack
    {
        /// <summary>
        /// The chart's own name in the saved settings (one per chart kind).
        /// </summary>
        public string SelfNodeName { get; set; }
    }
}
