namespace Weldalio.Sdk
{
    /// <summary>
    /// How far the list moves per scroll.
    /// </summary>
    public enum ListScrollType
    {
        ThreeRows, //上下移动三行
        OneScreen, //以屏为单位翻页

        // Other names its callers give the same two ways.
        Lines3 = ThreeRows,
        WholePage = OneScreen,
        ScrollWholePage = OneScreen,
        WholePageScroll = OneScreen,
        PerListPage = OneScreen,
        WholeWindow = OneScreen,
        Page = OneScreen,
    }
}
