namespace Weldalio.Sdk
{
    /// <summary>
    /// 权限级别
    /// </summary>
    public enum PermissionLevel
    {
        /// <summary>
        /// L1
        /// </summary>
        Permission1 = 1,
        /// <summary>
        /// The values are fixed numbers, so they can be compared to stored levels.
        /// </summary>
        Permission2 = 2,
        Permission99 = 99
    }
}
