namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The securities grid's display mode and whether it offers the data-to-chart windows.
    /// </summary>
    public interface ISecuritiesGridMode
    {
        SecuritiesGridType SecuritiesGridMode { get; }

        bool SupportDataToChart { get; }
    }
}
