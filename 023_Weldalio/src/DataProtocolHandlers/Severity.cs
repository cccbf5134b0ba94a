/*
 * Severities 1 to 5 plus Internal at 241; zero matches no member.
 */
namespace DataProtocolHandlers
{
    internal enum Severity
    {
        Info = 1,
        Warning = 2,
        Error = 3,
        Critical = 4,
        Fatal = 5,
        Internal = 241,
    }
}
