namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 分组标签类型
    /// </summary>
    public enum TagType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default,

        /// <summary>
        /// 分时段切换
        /// </summary>
        Period
    }
}
