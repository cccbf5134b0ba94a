namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Formats a Y value for labels and tooltips.
    /// </summary>
    public interface IValueFormatter
    {
        string Format(double value);
    }
}
