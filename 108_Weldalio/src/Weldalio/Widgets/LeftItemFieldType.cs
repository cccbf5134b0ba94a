namespace Weldalio.Widgets
{
    /// <summary>
    /// What the middle of a futures left-list item shows: nothing, the usual fields, a mini trend,
    /// the head and tail fields, or the commodity code.
    /// </summary>
    public enum LeftItemFieldType
    {
        None = 0,
        Normal = 1,
        MiniTrend = 2,
        HeardAndTail = 3,
        CommodityCode = 4
    }
}
