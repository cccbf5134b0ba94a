namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// Tooltip 内容
    /// Tooltip content definition with rich text and styling options
    /// </summary>
    public class TooltipContent
    {
        /// <summary>
        /// 提示文本
        /// Tooltip text
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 是否启用富文本（保留给需要高级定制的场景）
        /// Whether to use rich text with custom content
        /// </summary>
        public bool IsRichText { get; set; }

        /// <summary>
        /// 富文本内容（可以是自定义控件）
        /// Rich content (can be custom control)
        /// </summary>
        public object? RichContent { get; set; }

        /// <summary>
        /// 样式类型
        /// Style type
        /// </summary>
        public TooltipStyle Style { get; set; }

        /// <summary>
        /// 自定义数据
        /// Custom data
        /// </summary>
        public object? CustomData { get; set; }
    }
}
