namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A Y axis range as the data handlers work it out: the price range (y_min, y_max) and the
    /// ratio range against the grid's base line (ya_min, ya_max) that the percentage axis shows.
    /// </summary>
    public struct YSingleRange
    {
        public double y_min;
        public double y_max;
        public double ya_min;
        public double ya_max;
    }
}
