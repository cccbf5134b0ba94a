namespace Weldalio.EventAggragetor.Abstraction
{
    /// <summary>
    /// Hands out one shared event object per event type, so publishers and subscribers of the same
    /// type meet without knowing each other.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
