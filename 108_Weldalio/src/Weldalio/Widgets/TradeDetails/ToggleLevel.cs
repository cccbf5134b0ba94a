namespace Weldalio.Widgets.TradeDetails
{
    /// <summary>
    /// A keyboard move through the trade details: one row or one page, up or down.
    /// </summary>
    public enum ToggleLevel
    {
        UpOne,
        DownOne,
        UpPage,
        DownPage
    }
}
