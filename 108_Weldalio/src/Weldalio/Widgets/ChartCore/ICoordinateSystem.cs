namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Maps axis values to pixels and back.
    /// </summary>
    public interface ICoordinateSystem
    {
        CoordinateSystemType Type { get; }

        double ValueToPixel(double value);

        double PixelToValue(double pixel);

        /// <summary>
        /// The pixel of the data point at this index.
        /// </summary>
        double GetDataPointX(int index);

        /// <summary>
        /// The index of the data point at this pixel, or null outside the axis or the data.
        /// </summary>
        int? FindIndexAtPixel(double pixel, int dataCount);
    }
}
