namespace Weldalio.Widgets.TradeDetails
{
    /// <summary>
    /// What a trade-detail cell shows a hover tip for, handed to the item's hover handler.
    /// </summary>
    public enum HoverType
    {
        MergeOrder
    }
}
