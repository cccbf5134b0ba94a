namespace Weldalio.Sdk
{
    /// <summary>
    /// The extra field stored with a user security entry.
    /// </summary>
    public enum UserSecurityFieldType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default,
        /// <summary>
        /// 添加价格
        /// </summary>
        AddPrice,
        /// <summary>
        /// 添加时间
        /// </summary>
        AddTime,
    }
}
