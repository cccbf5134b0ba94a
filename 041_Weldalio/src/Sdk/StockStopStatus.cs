namespace Weldalio.Sdk
{
    /// <summary>
    /// Whether trading stopped for the whole day or only for a while.
    /// </summary>
    public enum StockStopStatus
    {
        /// <summary>
        /// 整天停止交易
        /// </summary>
        StopBrand,
        /// <summary>
        /// 临时停止交易
        /// </summary>
        TempStopBrand,
    }
}
