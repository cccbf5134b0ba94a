using System.Windows;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class ChinaIndexSubPage
    {
        /// <summary>
        /// The "more analysis" button beside the bottom tabs: it shows the market analysis tab, as
        /// the "盘面分析" page path does (its widget is made on that tab's first selection).
        /// </summary>
        private void More_analysisBtn_Click(object sender, RoutedEventArgs e)
        {
            MarketAnalysisTag.IsSelected = true;
        }
    }
}
