namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 判断窗体类型
    /// </summary>
    public enum check_type
    {
        /// <summary>
        /// 数字
        /// </summary>
        number_type,
        /// <summary>
        /// 颜色
        /// </summary>
        color_type,
        /// <summary>
        /// 便签备注
        /// </summary>
        StickyNote_Type,
        /// <summary>
        /// 格子恢复
        /// </summary>
        recover_type,
        // The names 063's MarkMenu gives the same kinds: a number, a colour, the note, the marks cleared.
        mk_num = number_type,
        mk_color = color_type,
        mk_text = StickyNote_Type,
        mk_normal = recover_type,
    }
}
