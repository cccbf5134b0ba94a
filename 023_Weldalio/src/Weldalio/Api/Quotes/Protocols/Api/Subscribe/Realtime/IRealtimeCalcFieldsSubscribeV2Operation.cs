namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    /// <summary>
    /// Subscribe operation of V2 calculated-field subscriptions.
    /// </summary>
    public interface IRealtimeCalcFieldsSubscribeV2Operation : ISubscribeOperation
    {
    }
}
