namespace Weldalio.LayoutManager
{
    /// <summary>
    /// The docking managers alive in the program, and the sizes they share: the gap between panes
    /// (GridSplitterSize), the margin round a layout (PaddingSize) and how many contents a page
    /// takes by drops (MaxDropInAnchorableCount).
    /// </summary>
    public interface IDockingPoolCenter
    {
        int MaxDropInAnchorableCount { get; set; }

        double GridSplitterSize { get; set; }

        double PaddingSize { get; set; }

        /// <summary>
        /// How many (non-blank) contents the docking managers of that name hold.
        /// </summary>
        int ContentCount(string dockingName);
    }
}
