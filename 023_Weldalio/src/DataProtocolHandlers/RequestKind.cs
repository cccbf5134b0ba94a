namespace DataProtocolHandlers
{
    internal enum RequestKind
    {
        Any = 0,
        Quote = 1,
        Tick = 2,
        Order = 3,
        Depth = 4,
        Snapshot = 5,
        Heartbeat = 6,
    }
}
