namespace Weldalio.Plugins
{
    /// <summary>
    /// How many price levels the bid/ask board shows: none, five, ten or the full book.
    /// </summary>
    public enum ShowCountMode
    {
        NotShow,
        Five,
        Ten,
        Full
    }
}
