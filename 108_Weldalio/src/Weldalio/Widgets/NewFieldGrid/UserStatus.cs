namespace Weldalio.Widgets.NewFieldGrid
{
    /// <summary>
    /// Whether the grid is shown open or collapsed into the shrunken state.
    /// </summary>
    public enum UserStatus
    {
        Open,
        Shrink
    }
}
