namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid that reports its first visible row and row count as it scrolls, and scrolls to the
    /// row that a pager sets.
    /// </summary>
    public interface ISecurityGridVScrollPositionChanged
    {
        event GridVScrollChanged VScrollChanged;

        int position { set; }
    }
}
