namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// How the X axis places its values: by value (continuous), one slot per category, or one
    /// step per point (discrete).
    /// </summary>
    public enum AxisType
    {
        Continuous,
        Category,
        Discrete
    }
}
