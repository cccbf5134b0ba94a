namespace Weldalio.EventAggragetor.Abstraction
{
    /// <summary>
    /// The thread a subscriber's handler runs on when an event is published.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// On the publisher's thread, before Publish returns.
        /// </summary>
        PublisherThread = 0,
        /// <summary>
        /// Posted to the synchronization context the aggregator was created on (the UI thread).
        /// </summary>
        UIThread = 1,
        /// <summary>
        /// Queued to the thread pool.
        /// </summary>
        BackgroundThread = 2,
    }
}
