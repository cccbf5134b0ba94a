namespace Weldalio.LayoutManager.Controls
{
    /// <summary>
    /// Where a dropped pane goes, seen from the target pane: beside it on a side, or inside it as
    /// further tabs.
    /// </summary>
    public enum DropTargetType
    {
        AnchorablePaneDockLeft,
        AnchorablePaneDockTop,
        AnchorablePaneDockRight,
        AnchorablePaneDockBottom,
        AnchorablePaneDockInside,
    }
}
