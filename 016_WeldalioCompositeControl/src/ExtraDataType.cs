namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 附加数据类型
    /// </summary>
    public enum ExtraDataType
    {
        /// <summary>
        /// 当前证券
        /// </summary>
        CurrentSecurity,
        // The code typed in, which a futures page's open button carries (076 FuturesPage).
        CurrentInputCode,
    }
}
