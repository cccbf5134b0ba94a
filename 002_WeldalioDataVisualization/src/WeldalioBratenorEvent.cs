namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The analytics ids of the chart groups' key zoom, page operation, indicator switch and
    /// price-condition actions.
    /// </summary>
    public static class WeldalioBratenorEvent
    {
        public const int KEYUP = 458783;
        public const int PAGE_OPERATION = 458784;
        public const int REFRESH = 458785;
        public const int OPEN_PRICE_CONDITION = 458786;
    }
}
