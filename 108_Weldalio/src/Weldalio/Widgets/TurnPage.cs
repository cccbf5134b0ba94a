namespace Weldalio.Widgets
{
    /// <summary>
    /// The way the candle report turns its page: None redraws the page at its anchor (a resize, a column toggle),
    /// PageUp shows the earlier rows, PageDown the later ones.
    /// </summary>
    public enum TurnPage
    {
        None,
        PageUp,
        PageDown,
    }
}
