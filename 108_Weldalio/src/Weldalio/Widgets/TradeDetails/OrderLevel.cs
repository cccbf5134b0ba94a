namespace Weldalio.Widgets.TradeDetails
{
    /// <summary>
    /// The size class of a merged order, rising with size (CombineOrder takes the higher of two
    /// levels by comparing them).
    /// </summary>
    public enum OrderLevel
    {
        Small,
        Middle,
        Big,
        Extra
    }
}
