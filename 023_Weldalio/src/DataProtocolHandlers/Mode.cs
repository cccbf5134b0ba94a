/*
 * Lifecycle modes numbered 0 to 7; Idle is zero and is therefore the default.
 */
namespace DataProtocolHandlers
{
    internal enum Mode
    {
        Idle = 0,
        Starting = 1,
        Running = 2,
        Paused = 3,
        Stopping = 4,
        Stopped = 5,
        Failed = 6,
        Recovering = 7,
    }
}
