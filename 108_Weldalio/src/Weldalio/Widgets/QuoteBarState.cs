namespace Weldalio.Widgets
{
    /// <summary>
    /// How a status-bar quote strip shows: visible with all its fields, visible with its header
    /// folded, or collapsed (its fields kept whole for when it shows again).
    /// </summary>
    public enum QuoteBarState
    {
        VisibilityAndShowAll,
        VisbilityAndReduce,
        CollapsedAndShowAll
    }
}
