namespace Weldalio.Sdk
{
    /// <summary>
    /// 组件显示状态
    /// </summary>
    public enum UserStatus
    {
        /// <summary>
        /// Open is the zero value, so a default UserStatus shows the component open rather than
        /// shrunk.
        /// </summary>
        Open = 0,
        Shrink = 1,
    }
}
