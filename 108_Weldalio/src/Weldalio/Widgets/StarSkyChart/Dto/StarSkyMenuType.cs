namespace Weldalio.Widgets.StarSkyChart.Dto
{
    /// <summary>
    /// The quantity a star-sky menu plots on an axis, by colour or by size. The numbers are the
    /// MenuType values of StarSkyPictureManager's menu JSON (2 is not used there).
    /// </summary>
    public enum StarSkyMenuType
    {
        ChangeHands = 0,
        RisePercentage = 1,
        MarketValue = 3,
        PERatio = 4,
        NetProfit = 5,
        OperatingIncome = 6,
    }
}
