namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Trade class (intraday, pre-market, post-market ...) a subscription belongs to.
    /// </summary>
    public interface ITradeClassHolder
    {
        string TradeClass { get; }
    }
}
