namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// A range of axis values.
    /// </summary>
    public class AxisRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Range => Max - Min;
    }
}
