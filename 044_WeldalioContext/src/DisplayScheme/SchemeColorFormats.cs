namespace Weldalio.Context.DisplayScheme
{
    /// <summary>
    /// Keys for color formats in a display scheme.
    /// </summary>
    public sealed class SchemeColorFormats
    {
        /// <summary>
        /// 代码
        /// </summary>
        public const string StockCode = "StockCode";

        /// <summary>
        /// 代码
        /// </summary>
        public const string StockName = "StockCode";
    }
}
