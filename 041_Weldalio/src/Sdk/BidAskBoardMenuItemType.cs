namespace Weldalio.Sdk
{
    /// <summary>
    /// The kinds of bid/ask board page whose menu BidAskBoardMenuConfig keeps (Collapsed: no board).
    /// </summary>
    public enum BidAskBoardPageType
    {
        Other,
        Option,
        BJBonds,
        Hsgt,
        StockB,
        Collapsed
    }

    /// <summary>
    /// The items of the bid/ask board's trade menu, in BidAskBoardMenuConfig's order; the products
    /// take out what they do not support (SetUnsupportMenuTypes).
    /// </summary>
    public enum BidAskBoardMenuItemType
    {
        Quick,
        Shijia,
        PiLiang,
        RongZi,
        XingYong,
        MaiQuan,
        PuTong,
        Confition,
        CheDan,
        BDKCPC,
        MRKCPC,
        MCKCPC,
        addTraceFront,
        ContractBilling,
        ModuleQuotationInformation
    }
}
