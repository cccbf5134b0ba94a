namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// Subscribe operation of V2 post-market trend subscriptions.
    /// </summary>
    public interface IPostMarketTrendSubscribeV2Operation : ISubscribeOperation
    {
    }
}
