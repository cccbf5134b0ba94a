namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Where a tip stands against its target; Mouse places it at the mouse pointer.
    /// </summary>
    public enum TipPlacement
    {
        Left,
        Top,
        Right,
        Bottom,
        Mouse,
    }
}
