namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 竞价显示模式
    /// </summary>
    public enum AuctionType
    {
        /// <summary>
        /// 动态显示
        /// 中继状态显示09:25。
        /// 非中继模式隐藏，09:15正式显示。
        /// </summary>
        Auto,
        /// <summary>
        /// 一直显示
        /// </summary>
        Visable,
        /// <summary>
        /// 一直隐藏
        /// </summary>
        Hidden,
        /// <summary>
        /// 无竞价时间段
        /// </summary>
        None = -1,
        /// <summary>
        /// The names 063's auction menu gives the three modes.
        /// </summary>
        auto = Auto,
        enable = Visable,
        disable = Hidden,
        // The super-trade pack's name for the auction shown.
        Open = Visable,
        // The super-trader page's names: the auction only (shown) or the whole day without it (hidden), as its IsShowAution says.
        JustAuction = Visable,
        AllDay = Hidden,
    }
}
