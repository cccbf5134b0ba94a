namespace Weldalio.Sdk
{
    /// <summary>
    /// Lifecycle of an outgoing request. Zero means no reply has arrived yet.
    /// </summary>
    internal enum RequestState
    {
        NotReplied = 0,
        Handled = 1,
        Rejected = 2,
        Cancelled = 3,
    }
}
