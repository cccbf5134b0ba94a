using System;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 气泡控件各种类型
    /// </summary>
    [Flags]
    public enum BubbleCloseType
    {
        /// <summary>
        /// 气泡关闭时机 0:触发控件移开就关闭气泡
        /// </summary>
        OnLeaveTarget = 0x1,

        /// <summary>
        /// 气泡关闭时机 1:点击气泡就关闭气泡
        /// </summary>
        OnClick = 0x2,

        /// <summary>
        /// 气泡关闭时机 2:点击右上角关闭按钮关闭气泡
        /// </summary>
        OnClickCloseBtn = 0x4,

        /// <summary>
        /// 气泡关闭时机 3:显示超时后关闭气泡
        /// </summary>
        OnTimeout = 0x8,

        /// <summary>
        /// 延时关闭气泡：同 OnTimeout
        /// </summary>
        Delay = OnTimeout,

        /// <summary>
        /// 定时关闭气泡 (the CME tips' names): Clock 同 OnTimeout, ClickClose 同 OnClick, SideMouseLeave 同 OnLeaveTarget
        /// </summary>
        Clock = OnTimeout,
        ClickClose = OnClick,
        SideMouseLeave = OnLeaveTarget,
        Mouse = OnLeaveTarget,
        /// <summary>The entrust-detail plug-in's pause tip: closes when the mouse moves off its target (同 OnLeaveTarget)</summary>
        MouseMove = OnLeaveTarget,
        /// <summary>The grid name cell's note bubble: closes when the mouse goes out over the cell (同 OnLeaveTarget)</summary>
        OutOver = OnLeaveTarget,

        /// <summary>
        /// 自动关闭气泡：同 OnTimeout
        /// </summary>
        AutoClose = OnTimeout,

        /// <summary>
        /// The tip's usual close, MildTip's default: on timeout
        /// </summary>
        Normal = OnTimeout,

        /// <summary>
        /// The same default under the side-bar menu's and overlay tips' name: on timeout
        /// </summary>
        Default = OnTimeout,

        /// <summary>
        /// 手动关闭气泡：同 OnClickCloseBtn
        /// </summary>
        Manually = OnClickCloseBtn,

        /// <summary>
        /// 关闭按钮关闭气泡：同 OnClickCloseBtn
        /// </summary>
        CloseButton = OnClickCloseBtn,

        /// <summary>
        /// 手动关闭气泡：同 OnClickCloseBtn
        /// </summary>
        Manual = OnClickCloseBtn,

        /// <summary>
        /// 用户操作关闭气泡 (002's main chart page's tip): 同 OnClickCloseBtn
        /// </summary>
        UserAction = OnClickCloseBtn,

        /// <summary>
        /// 一直打开气泡
        /// </summary>
        KeepOpen = 0x10,

        /// <summary>
        /// 当气泡容器隐藏时关闭气泡（柜台风格专用）
        /// </summary>
        OnTargetUICollapsed = 0x40,

        /// <summary>
        /// The title bar's open-account bubble: closed by its owner when the trade (open-account) menu is clicked (the free flag 0x20)
        /// </summary>
        OpenAccountMenuClicked = 0x20,

        /// <summary>
        /// Other names the tips' callers give these kinds.
        /// </summary>
        Always = KeepOpen,
        Click = OnClick,
        MouseDown = OnClick,
        Leave = OnLeaveTarget,
        MouseLeave = OnLeaveTarget,
        OutTargetControl = OnLeaveTarget,
        Timeout = OnTimeout,
        TimeOut = OnTimeout,
        TimerTimeout = OnTimeout,
        OnlyCloseByClose = OnClickCloseBtn,
        // The note bubble of the table's name cell: closes when its container hides or the mouse leaves.
        InvisibleCloseParentMouseLeaveAndMoveCursorOut = OnTargetUICollapsed | OnLeaveTarget,
        /// <summary>
        /// The trade list's new-trades tip: closed only by its owner, when the list shows the newest rows or stops (flag 0x80)
        /// </summary>
        noQuoteQuotation = 0x80,
        // The trade-details plug-in's name for a tip closed by a click on it.
        CloseTipOn = OnClick,
    }

    /// <summary>
    /// 提示框方向类型
    /// </summary>
    public enum DirectionType
    {
        /// <summary>
        /// 气泡在遮罩的上方
        /// </summary>
        Top,
        // The danmaku's and the discovery's name for above.
        Up = Top,

        /// <summary>
        /// 气泡在遮罩的下方
        /// </summary>
        Bottom,

        /// <summary>
        /// 气泡在遮罩的左边
        /// </summary>
        Left,

        /// <summary>
        /// 气泡在遮罩的右边
        /// </summary>
        Right,

        /// <summary>
        /// 气泡在遮罩的上面
        /// </summary>
        InnerTop,

        /// <summary>
        /// 气泡在遮罩的上面
        /// </summary>
        InnerBottom,
        // The overlay picker's name for the bubble inside its target's bottom.
        BIn = InnerBottom,

        /// <summary>
        /// 气泡在屏幕的中心
        /// </summary>
        Center,
        BottomLeft, // 画线提示的位置（气泡按默认放在遮罩中心）

        /// <summary>
        /// 气泡在遮罩的上方，靠右对齐
        /// </summary>
        TopRight,
        // The stock warn tips' name for the bubble above its target.
        TopCenter = Top,

        /// <summary>
        /// 气泡在遮罩的左边，顶端对齐 (the trade list's new-trades tip)
        /// </summary>
        LeftTop = 9,
        // Below the target, flush with its right edge (the trade-details plug-in's new-trades tip).
        DownRight = 10,
    }
}
