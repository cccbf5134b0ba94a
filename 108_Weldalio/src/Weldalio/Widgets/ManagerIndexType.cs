namespace Weldalio.Widgets
{
    /// <summary>
    /// Values start at 1, so the default 0 is none of these.
    /// </summary>
    public enum ManagerIndexType
    {
        myIndex = 1,
        wholeIndex = 2
    }
}
