namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Formats an X value for axis labels and tooltips.
    /// </summary>
    public interface IXLabelFormatter
    {
        string Format(double value);
    }
}
