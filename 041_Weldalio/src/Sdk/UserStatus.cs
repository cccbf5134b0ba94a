namespace Weldalio.Sdk
{
    /// <summary>
    /// Whether the panel is expanded or collapsed.
    /// </summary>
    public enum UserStatus
    {
        /// <summary>
        /// 展开
        /// </summary>
        Open,
        /// <summary>
        /// 收缩
        /// </summary>
        Shrink
    }
}
