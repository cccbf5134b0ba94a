namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A transaction-details widget that a trade-history list moves to the trade the user picked:
    /// the trade's time stamp, price, volume and number of trades.
    /// </summary>
    public interface ITradeTimeSettable
    {
        void SetCurTime(long time, double price, int volume, int times);
    }
}
