namespace DataProtocolHandlers
{
    internal enum RequestKind
    {
        Any = 0,
        Quote = 1,
        Tick = 2,
        // CodeNameExtensions names the trade-detail request kind Trade, in Tick's place.
        Trade = Tick,
        Order = 3,
        Depth = 4,
        Snapshot = 5,
        Heartbeat = 6,
    }
}
