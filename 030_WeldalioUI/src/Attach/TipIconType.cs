namespace Weldalio.UI.Attach
{
    /// <summary>
    /// 气泡中的图标定义
    /// </summary>
    public enum TipIconType
    {
        /// <summary>
        /// 无图标
        /// </summary>
        NoIcon,

        /// <summary>
        /// 无图标 (the name the CME tips give it)
        /// </summary>
        None = NoIcon,

        /// <summary>
        /// 小筹图标
        /// </summary>
        Success,

        /// <summary>
        /// 红X
        /// </summary>
        Failure,

        /// <summary>
        /// 蓝文字，对勾
        /// </summary>
        Normal,

        /// <summary>
        /// 黄文字，叹号
        /// </summary>
        Warn,
        ToolTip, // 画线提示（无图标：气泡按默认显示）

        /// <summary>
        /// 大号警告图标
        /// </summary>
        BigWarning,

        /// <summary>
        /// 普通提示图标
        /// </summary>
        CommonTip,

        /// <summary>
        /// 展示中（处理中）的提示
        /// </summary>
        DisPlay,

        /// <summary>
        /// 发送失败（错误）图标
        /// </summary>
        SMSErrors,

        /// <summary>
        /// 热门 (the CME free-trial tip; shown without an icon of its own)
        /// </summary>
        Hot,

        /// <summary>
        /// 深色实心圆警告图标 (drawn as the warning tip)
        /// </summary>
        WarnDarkCircleFilled,

        /// <summary>
        /// 普通提示 under the stock warn tips' name
        /// </summary>
        Info = CommonTip,

        /// <summary>
        /// 禁止 (a text refused by the content check): the red X
        /// </summary>
        Forbidden = Failure,

        /// <summary>
        /// 重要 (the CME expiry and renewal tips): the big warning icon
        /// </summary>
        Important = BigWarning,

        /// <summary>
        /// 礼物 (the CME free-trial claim tip; shown without an icon of its own, as Hot)
        /// </summary>
        Gift = WarnDarkCircleFilled + 1,

        /// <summary>
        /// 高亮对勾 (the header's added-to-watchlist tip)
        /// </summary>
        HighlightCheck = Gift + 1,
        // The security grid's names for the failure and success icons.
        Bad = Failure,
        Right = Success,
        // The stock pick's name for the warning icon.
        Warning = Warn,
        // The danmaku's names for a sent and a failed comment.
        Ok = Success,
        Error = Failure,
        // 063's indicator lists' name for the plain prompt icon.
        Prompt = CommonTip,
    }
}
