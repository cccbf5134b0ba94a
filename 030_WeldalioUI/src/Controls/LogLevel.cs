/*
 * Lists five log levels, valued 0 for Ok up to 4 for Error.
 */
namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        Ok,
        Prompt,
        Info,
        Warning,
        Error
    }
}
