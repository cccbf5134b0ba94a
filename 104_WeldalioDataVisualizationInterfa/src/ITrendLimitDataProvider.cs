namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The limit-up and limit-down prices an intraday chart scales its price axis to.
    /// </summary>
    public interface ITrendLimitDataProvider
    {
        double _trendLimitUpValue { get; set; }

        double _trendLimitDownValue { get; set; }
    }
}
