namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The securities grid's display mode; the header's summary row shows in the visualisation mode.
    /// </summary>
    public enum SecuritiesGridType
    {
        GridVisualization = 0,
    }
}
