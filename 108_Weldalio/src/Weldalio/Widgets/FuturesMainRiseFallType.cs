namespace Weldalio.Widgets
{
    /// <summary>
    /// The bands of the futures main contracts' change (主力资金涨跌统计): the chart's rise group takes
    /// 0 to 3, its fall group 6 to 9; the two limit counts (4, 5) go to its header.
    /// </summary>
    public enum FuturesMainRiseFallType
    {
        FirstRiseSection = 0,
        SecondRiseSection = 1,
        ThirdRiseSection = 2,
        FourthRiseSection = 3,
        OverRiseSection = 4,
        OverFallSection = 5,
        FirstFallSection = 6,
        SecondFallSection = 7,
        ThirdFallSection = 8,
        FourthFallSection = 9,
    }
}
