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
        /// 一直打开气泡
        /// </summary>
        KeepOpen = 0x10,

        /// <summary>
        /// 当气泡容器隐藏时关闭气泡（柜台风格专用）
        /// </summary>
        OnTargetUICollapsed = 0x40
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

        /// <summary>
        /// 气泡在屏幕的中心
        /// </summary>
        Center
    }

    /// <summary>
    /// 1.自定义操作表操作模式定义
    /// FlowOutFromStart 输出模式左中停靠按钮，从最上面那行开始向下遍历处理
    /// FlowOutFromEnd   输出模式左下停靠按钮，从列表靠后行开始向上遍历处理
    /// FlowInFromEnd    输入模式右下停靠按钮，从列表靠后行开始向下遍历处理
    /// FlowInFromStart  输入模式右中停靠按钮，从最上面那行开始向下遍历处理
    /// 2.找到当前输入位置相邻的上下左右不同最近的退出遍历。找工作是从用户鼠标所在的顶点开始
    /// FlowOutFromStart输出：上左，FlowOutFromEnd输出：下左
    /// FlowInFromEnd  输入：下右，FlowInFromStart  输入：上右
    /// </summary>
    public enum FlowType
    {
        /// <summary>
        /// Each value pairs a flow direction (out or in) with the end of the list where scanning
        /// starts. The search stops at the nearest different neighbor.
        /// </summary>
        FlowOutFromStart,
        FlowOutFromEnd,
        FlowInFromEnd,
        FlowInFromStart
    }
}
