/*
 * Gives one shared holder whose logger, control and monitor start null until callers assign them.
 */
namespace Weldalio.Measurablity
{
    public class ToolSet
    {

        public static ToolSet Current { get; } = new ToolSet();

        /// <summary>
        /// The private constructor keeps Current the only instance.
        /// </summary>
        private ToolSet()
        {

        }

        public ILogger Logger { get; set; }
        

        public IBratenorControl BratenorControl { get; set; }

        public IPerformanceMonitor PerformanceMonitor { get; set; }
    }
}
