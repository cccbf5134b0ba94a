using System.Diagnostics;

namespace Weldalio.Core
{
    /// <summary>
    /// The process's timing stopwatches: stopwatch times the start-up steps (ProgramStartLogger
    /// restarts and stops it), PerformanceStopwatch the layout and grid passes that debug logging
    /// measures.
    /// </summary>
    public class BenchMarkManager
    {
        public static BenchMarkManager Current { get; } = new BenchMarkManager();

        public Stopwatch stopwatch { get; } = new Stopwatch();

        public Stopwatch PerformanceStopwatch { get; } = new Stopwatch();
    }
}
