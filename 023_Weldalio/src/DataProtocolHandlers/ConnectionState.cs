/*
 * Connection lifecycle states; Disconnected is zero, so a new field starts there.
 */
namespace DataProtocolHandlers
{
    internal enum ConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Reconnecting = 3,
        Closed = 4,
    }
}
