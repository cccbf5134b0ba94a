namespace Weldalio.Sdk
{
    /// <summary>
    /// 品种联动来源
    /// </summary>
    public enum SecurityChangedSource
    {
        /// <summary>
        /// 客户端
        /// </summary>
        Client,
        /// <summary>
        /// Web
        /// </summary>
        Web
    }
}
