namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    /// <summary>
    /// Subscribe operation of V4 realtime subscriptions.
    /// </summary>
    public interface ISubscribeRealtimeV4Operation : ISubscribeOperation
    {
    }
}
