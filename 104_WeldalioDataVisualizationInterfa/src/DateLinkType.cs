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
    }
}
