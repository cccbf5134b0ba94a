namespace Weldalio.Widgets.ChartCore
{
    public enum SeriesType
    {
        Line,
        Area,
        Bar
    }
}
