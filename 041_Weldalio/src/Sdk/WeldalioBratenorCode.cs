namespace Weldalio.Sdk
{
    /// <summary>
    /// Analytics ids of the stock warn's new-condition clicks (the older create widget's condition rows).
    /// </summary>
    public enum WeldalioBratenorCode
    {
        Cyext_Stock_New_WarnType_PriceUpTo = 458773,
        Cyext_Stock_New_WarnType_PriceDownTo = 458774,
        Cyext_Stock_New_WarnType_DayUpRangeUp = 458775,
        Cyext_Stock_New_WarnType_DayDownRangeUp = 458776,
        Cyext_Stock_New_WarnType_5mUpRangeUp = 458777,
        Cyext_Stock_New_WarnType_5mDownRangeUp = 458778,
    }
}
