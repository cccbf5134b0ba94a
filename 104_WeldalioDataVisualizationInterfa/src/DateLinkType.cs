namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 日期联动类型
    /// </summary>
    public enum DateLinkType
    {
        /// <summary>
        /// Linked charts follow either a single date or a date range.
        /// </summary>
        DatePoint,
        DateRange,
        // The candle chart group's link after a zoom.
        ZoomIn,
        // 002's multi-period page's names of the two links above (aliases).
        TimeNode = DatePoint,
        TimeRange = DateRange,
    }
}
