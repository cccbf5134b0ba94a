using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Interface
{
    // The chart linkage's parameters and the parts a linked chart or widget implements, as
    // ChartLinkageManager and 016 DiyWidgetContainer use them.

    /// <summary>
    /// Where a linkage comes from or goes to: the kind of chart group, the candle chart group's hash
    /// (-1 for none: a group does not link with itself), the owning window's hash and the DIY
    /// link group's name (none outside a DIY group).
    /// </summary>
    public class ChartLinkageRangeParam
    {
        public ChartGroupBusType ChartGroupType { get; set; } = ChartGroupBusType.Unknown;

        public int CandleChartGroupHash { get; set; } = -1;

        public int OwnerWindowHash { get; set; }

        public string DiyGroup { get; set; }
    }

    /// <summary>
    /// What a time, time-range or cross-line linkage hands on. No chart in any file takes one
    /// (nothing implements IChartTimeLinkage), so no member of it is read: none is written.
    /// </summary>
    public class TimeLinkageParam
    {
    }

    /// <summary>A chart or widget that follows the security of the charts it is linked with.</summary>
    public interface IChartSecurityLinkage
    {
        ChartLinkageRangeParam GetLinkageRangeParam();

        void SetSecurityLink(ChartLinkageRangeParam sourceRange, Security security);
    }

    /// <summary>A chart that follows the period of the charts it is linked with.</summary>
    public interface IChartPeriodLinkage
    {
        ChartLinkageRangeParam GetLinkageRangeParam();

        void SetPeriodLink(ChartLinkageRangeParam sourceRange, Period period);
    }

    /// <summary>A chart that follows the time, time range and cross line of the charts it is linked with.</summary>
    public interface IChartTimeLinkage
    {
        ChartLinkageRangeParam GetLinkageRangeParam();

        void SetCrossLineLink(TimeLinkageParam timeLinkageParam);

        void SetTimeLink(TimeLinkageParam timeLinkageParam);

        void SetTimeRangeLink(TimeLinkageParam timeLinkageParam);

        /// <summary>Clears the chart's located-time shadow (ChartLinkageManager.NotifyClearLocateCandleTimeShadow).</summary>
        void ClearLocateCandleTimeShadow();
    }
}
