namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A trend chart group's switch for the multi-day trend (adding and removing days); a pop-up that shows one day of
    /// one security turns it off.
    /// </summary>
    public interface ITrendChartGroupSettable
    {
        bool IsSupportMultipleTrend { get; set; }
    }
}
