namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 委托条显示模式
    /// </summary>
    public enum DelegateType
    {
        /// <summary>
        /// 隐藏委托条
        /// </summary>
        Hidden,
        /// <summary>
        /// 标准模式委托条
        /// </summary>
        StandardMode,
        /// <summary>
        /// 全屏模式委托条
        /// </summary>
        FullMode,
        /// <summary>
        /// 063's delegate menu item's name for the hidden mode
        /// </summary>
        DelegateHidden = Hidden,
        /// <summary>
        /// 063's delegate detail's names for the three modes (the menu item publishes them as above)
        /// </summary>
        Off = Hidden,
        Standard = StandardMode,
        Manual = FullMode,
    }
}
