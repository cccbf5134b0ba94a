namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 位置类型的枚举，用于限定元素在树结构中的允许动作（鼠标高亮时显示的位置）
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// 无效位置
        /// </summary>
        Invalid,

        /// <summary>
        /// 左侧
        /// </summary>
        Left,

        /// <summary>
        /// 上方
        /// </summary>
        Top,

        /// <summary>
        /// 右侧
        /// </summary>
        Right,

        /// <summary>
        /// 下方
        /// </summary>
        Bottom,

        /// <summary>
        /// 需要周围形成一个框
        /// </summary>
        Center,

        /// <summary>
        /// 自定义框
        /// </summary>
        Custom,
        // The limit-up grid's note bubble: above its target (the bubble's side) and aligned to its left (the alignment).
        TopCenter = Top,
        TopLeft = Left,
        // The grid chart button's tip: over its target (the bubble's side) and aligned to its right (the alignment).
        Inside = Center,
        BottomRight = Right,
    }
}
