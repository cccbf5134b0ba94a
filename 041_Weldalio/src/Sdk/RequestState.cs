namespace Weldalio.Sdk
{
    /// <summary>
    /// Lifecycle of an outgoing request. Zero means no reply has arrived yet.
    /// </summary>
    public enum RequestState
    {
        NotReplied = 0,
        // A new Requestor waits for its reply in this state, the one its handlers register in.
        Responding = NotReplied,
        Waiting = NotReplied,
        Handled = 1,
        Rejected = 2,
        Cancelled = 3,
    }
}
