namespace Weldalio.Interface
{
    /// <summary>
    /// The entries of a security grid's context menu that the component agent binds.
    /// </summary>
    public enum PaintGridMenuType
    {
        Order = 0,
        Sell5 = 1,
        Buy5 = 2,
        Sell1 = 3,
        OneKeyBuy = 4,
        OneKeySell = 5,
        HistoyTransaction = 6,
        ExpandCode = 7,
        DelPricingPlan = 8,
        Matching = 9,
        Charts = 10,
        Quotation = 11,
        FastTrade = 12,
        GridScroll = 13,
        SchemeButton = 14,
        // The "replace with" entry of the self-stock, block and recent lists (063's ReplaceSecurityMenu).
        ReplaceSecurity = 15,
        // The number and colour marks of the chosen securities (063's MarkMenu).
        Mark = 16,
        // The self-stock and block entries of 063 (JoinFavouriteMenu, RemoveFavouriteMenu, JoinMyBlockMenu, RemoveFromBlockMenu,
        // SetTopMenu, SetBottomMenu).
        JoinFavourite = 17,
        RemoveFavourite = 18,
        JoinMyBlock = 19,
        RemoveFromBlock = 20,
        SetTop = 21,
        SetBottom = 22,
    }
}
