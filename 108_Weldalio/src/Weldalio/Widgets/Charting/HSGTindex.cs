using Weldalio.Core;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 陆股通指数: the Stock Connect index's (883957, the project's own index market like its other
    /// 88xxxx indices) trend through the trading day as a move against its previous close, on the
    /// mini trend chart with its axes and header shown (ApplyDefault). DataAnalysisFactory makes it
    /// for DataAnalysis.HSGTindex.
    /// </summary>
    public class HSGTindex : MiniTrend
    {
        public static readonly Security IndexSecurity = new Security("URFI", new Code("883957"));

        public HSGTindex()
        {
            ApplyDefault();
            Name = "陆股通指数";
            Security = IndexSecurity;
        }
    }
}
