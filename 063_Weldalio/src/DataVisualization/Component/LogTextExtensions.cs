using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The log lines 063's delegate detail writes on a text: Info as an info line of the program's log,
    /// Prompt (the request trace) as a debug line.
    /// </summary>
    internal static class LogTextExtensions
    {
        public static void Info(this string text) => Logger.Info(text);

        public static void Prompt(this string text) => Logger.Debug(text);
    }
}
