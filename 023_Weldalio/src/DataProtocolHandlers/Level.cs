/*
 * Logging detail levels numbered 0 to 2, with Debug as the zero default.
 */
namespace DataProtocolHandlers
{
    internal enum Level
    {
        Debug = 0,
        Verbose = 1,
        Trace = 2,
    }
}
