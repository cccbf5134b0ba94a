namespace Weldalio.Widgets
{
    /// <summary>
    /// Which of BidCaches' stores the order lists show: all rows, or those filtered by lots or by
    /// money. The plug-in's names (NoFilter, Volume, Money) are the same modes.
    /// </summary>
    public enum BidMode
    {
        Common,
        FilterVolume,
        FilterMoney,
        NoFilter = Common,
        Volume = FilterVolume,
        Money = FilterMoney,
    }
}
