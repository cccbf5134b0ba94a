namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 图标类型
    /// </summary>
    public enum IconType
    {
        /// <summary>
        /// Icon comes from a resource.
        /// </summary>
        Resource = 0,
        /// <summary>
        /// Icon comes from a bitmap.
        /// </summary>
        Bitmap = 1,
    }
}
