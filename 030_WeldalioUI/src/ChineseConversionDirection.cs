namespace Weldalio.UI
{
    /// <summary>
    /// 简繁转换方向
    /// </summary>
    internal enum ChineseConversionDirection
    {
        /// <summary>
        /// 简体转繁体
        /// </summary>
        SimplifiedToTraditional,

        /// <summary>
        /// 繁体转简体
        /// </summary>
        TraditionalToSimplified
    }
}
