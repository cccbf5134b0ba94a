namespace Weldalio.Widgets.ChartCore
{
    public enum CoordinateSystemType
    {
        Continuous,
        Category
    }
}
