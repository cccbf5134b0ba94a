namespace Weldalio.Core.Protocols
{
    /// <summary>
    ///     《枚举》证券的长度类型
    /// </summary>
    public enum StockNameSize
    {
        /// <summary>
        ///     差异代码
        /// </summary>
        diff = 0,

        /// <summary>
        ///     完整代码
        /// </summary>
        full,

        /// <summary>
        ///     无代码
        /// </summary>
        none
    }
}
