namespace Weldalio.Widgets
{
    /// <summary>
    /// The kind of a range in the diy security range window; AllMain is the default "all main
    /// contracts" entry.
    /// </summary>
    public enum RangeType
    {
        AllMain = 0
    }
}
