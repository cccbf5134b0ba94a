namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// Marks the source of the grid cells' visualisation data (HeaderVisualManager's CellVisualData);
    /// no caller reads a member.
    /// </summary>
    public interface IGridCellVisualData
    {
    }
}
