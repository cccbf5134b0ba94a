namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The order runs roughly from smallest to largest, but DialogPrompt sits between Control and
    /// Bigger. Temp1 and Temp2 are placeholders, and Adaptive means the size is not fixed.
    /// </summary>
    public enum IconSizePattern
    {
        /// <summary>
        /// 超微图标，极小的按钮使用
        /// </summary>
        Tiny,
        /// <summary>
        /// 微小图标，一般工具条按钮使用
        /// </summary>
        Mini,
        /// <summary>
        /// 控件中等图标
        /// </summary>
        ControlMedium,
        /// <summary>
        /// 控件图标，一般控件按钮使用
        /// </summary>
        Control,
        /// <summary>
        /// 弹出框或提示框图标
        /// </summary>
        DialogPrompt,
        /// <summary>
        /// 较大图标，较大的按钮使用
        /// </summary>
        Bigger,
        /// <summary>
        /// 大图标，特大按钮使用
        /// </summary>
        Big,
        /// <summary>
        /// 主视图图标
        /// </summary>
        LargeLogo,
        /// <summary>
        /// 临时占位使用
        /// </summary>
        Temp1,
        /// <summary>
        /// 临时占位使用
        /// </summary>
        Temp2,
        /// <summary>
        /// 自适应大小
        /// </summary>
        Adaptive,
        /// <summary>
        /// 按名称所示边长（像素）的固定尺寸
        /// </summary>
        Size4,
        Size12,
        Size_12,
        Height12,
        Designated12,
        Twelve,
        Size14,
        S14,
        Size16,
        Size16x,
        S16,
        Small_16,
        S8X8,
        Pt20,
        _20x20,
        W20H20,
        Size24,
        SizeFix26x26,
        Size32,
        SP_32X32,
        Small32X32,
        W40H40,
        _48x48,
        Fixed48,
        SP_96X96,
        /// <summary>
        /// 不定尺寸，由使用方给出宽高
        /// </summary>
        Pattern2,
        OnlyDrawingVector
    }
}
