namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 时间标签支持的类型
    /// </summary>
    public enum TimeSpanType
    {
        /// <summary>
        /// 不转换
        /// </summary>
        None,

        /// <summary>
        /// 小时
        /// </summary>
        Hour,

        /// <summary>
        /// 分
        /// </summary>
        Minute,

        /// <summary>
        /// 秒
        /// </summary>
        Second
    }
}
