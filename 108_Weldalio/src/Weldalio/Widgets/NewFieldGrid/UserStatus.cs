namespace Weldalio.Widgets.NewFieldGrid
{
    /// <summary>
    /// Whether the grid is shown open or collapsed into the shrunken state.
    /// </summary>
    public enum UserStatus
    {
        Open,
        Shrink,
        // The status-board file's names: "0" is up (open), any other value down (shrunk).
        Up = Open,
        Down = Shrink,
    }
}
