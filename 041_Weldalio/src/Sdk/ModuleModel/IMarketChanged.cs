namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 市场股票个数信息
    /// </summary>
    public interface IMarketChanged
    {
        /// <summary>
        /// Called with the market whose stock count changed.
        /// </summary>
        void MarketChanged(string market);
    }
}
