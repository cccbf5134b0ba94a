namespace Weldalio.Widgets
{
    /// <summary>
    /// The colour kinds of the big-trade lists' converter (<see cref="mini_color_convert"/>), which 041's full-market
    /// push list (Weldalio.Sdk.BigTradeWaring) sets per column. The first five stand as UserControl1's nested
    /// color_type gives them; gray and QuickBuy (the quick-order column) take the next numbers.
    /// </summary>
    public enum color_type
    {
        text = 0,
        rise = 1,
        fall = 2,
        rise_fall = 3,
        blue = 4,
        gray = 5,
        QuickBuy = 6,
    }
}
