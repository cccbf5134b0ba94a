namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// K线显示价笼类型
    /// </summary>
    public enum ShowPriceCageType
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto,

        /// <summary>
        /// 永远显示
        /// </summary>
        AlwaysShow,
        /// <summary>
        /// 永远隐藏
        /// </summary>
        AlwaysHide,
        // 063's trade price cage menu item names the modes so (the automatic mode's text is "TradePriceCageAutoHide").
        AutoHide = Auto,
        Show = AlwaysShow,
        Hide = AlwaysHide,
    }
}
