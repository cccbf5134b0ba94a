namespace Weldalio.Widgets
{
    /// <summary>
    /// The index a pack sends in TitleBarDataNotifyEventArgs to tell the chart group how its title is
    /// finished, as CandleLgtMoneyPack sends it. The group already reads 1 (no matching rows) and 2 (the
    /// period is not supported) from the formula packs; these follow them.
    /// </summary>
    public enum TitleBarNotifyID
    {
        /// <summary>Nothing to draw: the top-right title content is finished without a value.</summary>
        kNotifyTopRightFinish = 3,
        /// <summary>The one-minute data is in and the title is finished.</summary>
        kNotify1MinFinish = 4,
    }
}
