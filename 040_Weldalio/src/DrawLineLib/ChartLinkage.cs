using Weldalio.DataVisualization.Interface;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 图表联动设置: what linked charts follow (security, period, time, time range, cross line) and
    /// how far a link reaches on each kind of page (0: the DIY group's rules, 1: the same window,
    /// 2: every main chart group), as the linkage popup sets them and the linkage managers read
    /// them. Kept in the chart settings (ChartShowConfig.ChartLinkage).
    /// </summary>
    public class ChartLinkage
    {
        public bool IsSecurityLink { get; set; }
        public bool IsPeriodLink { get; set; }
        public bool IsTimeLink { get; set; }
        public bool IsTimeRangeLink { get; set; }
        public bool IsCrossLineLink { get; set; }
        public int QuotationPageLinkRange { get; set; }
        public int DiyPageLinkRange { get; set; }
        public int MultiStockPageLinkRange { get; set; }

        /// <summary>
        /// The range set for the page of a chart of this kind: a non-DIY area of a DIY page takes
        /// the DIY page's, one of a multi-stock page the multi-stock page's, any other chart the
        /// quotation page's (the choice LinkageManager makes).
        /// </summary>
        public int GetLinkRange(ChartGroupBusType chartGroupType)
        {
            if (chartGroupType == ChartGroupBusType.NoDIYAreaInDIYPage)
            {
                return DiyPageLinkRange;
            }
            if (chartGroupType == ChartGroupBusType.NoDIYAreaInMultiStock)
            {
                return MultiStockPageLinkRange;
            }
            return QuotationPageLinkRange;
        }
    }
}
