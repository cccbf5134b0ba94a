namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// The fifteen bands of the day's price-change distribution (MarketUpsAndDowns), highest rise
    /// first, as its grouping fills them (numbered in that order). Their names are the
    /// chart's category keys.
    /// </summary>
    public enum QuoteChangeType
    {
        GTEP30,
        P20_P30,
        P10_P20,
        P7_P10,
        P4_P7,
        P2_P4,
        P0_P2,
        Zero_Left,
        N2_N0,
        N4_N2,
        N7_N4,
        N10_N7,
        N20_N10,
        N30_N20,
        LTEN30,
    }
}
