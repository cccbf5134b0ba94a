namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    /// <summary>
    /// Subscribe operation of V4 calculated-field subscriptions.
    /// </summary>
    public interface IRealtimeCalcFieldsSubscribeV4Operation : ISubscribeOperation
    {
    }
}
