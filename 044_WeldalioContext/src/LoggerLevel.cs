/*
 * Log severity levels, from Debug at 0 to Fatal at 5.
 */
namespace Weldalio.Context
{
    public enum LoggerLevel
    {
        Debug,
        Prompt,
        Info,
        Warning,
        Error,
        Fatal
    }
}
