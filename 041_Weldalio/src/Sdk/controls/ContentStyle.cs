namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// How much detail the content shows.
    /// </summary>
    public enum ContentStyle
    {
        Terse = 0,
        Normal = 1,
    }
}
